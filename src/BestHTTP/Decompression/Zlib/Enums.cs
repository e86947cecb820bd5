/*
 * Names the numbers passed between callers and the bundled deflate code: compression level, mode,
 * flush and strategy choices, zlib's return codes, buffer-size limits, and internal block and
 * stream-format states. None of these types does any work itself.
 */
namespace BestHTTP.Decompression.Zlib
{
	internal enum BlockState
	{
		// block not completed.
		NeedMore = 0,

		// block flush performed
		BlockDone,

		// finish started, need write header
		FinishStarted,

		// finish done, accept no more input or output
		FinishDone
	}
	
    /// <summary>
    /// Several names share one value: None and Level0 are 0, BestSpeed and Level1 are 1, Default
    /// and Level6 are 6, and BestCompression and Level9 are 9. A switch with case labels for both
    /// None and Level0 will not compile, and which name ToString returns for a shared value is not
    /// defined.
    /// </summary>
    public enum CompressionLevel
    {
        None = 0,
        Level0 = 0,
        BestSpeed = 1,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Level4 = 4,
        Level5 = 5,
        Default = 6,
        Level6 = 6,
        Level7 = 7,
        Level8 = 8,
        BestCompression = 9,
        Level9 = 9
    }

    /// <summary>
    /// Compress is 0, so a CompressionMode field that is never set means Compress.
    /// </summary>
    public enum CompressionMode
    {
        Compress = 0,
        Decompress = 1,
    }

    /// <summary>
    /// Describes how to flush the current deflate operation.
    /// </summary>
    /// <remarks>
    /// The different FlushType values are useful when using a Deflate in a streaming application.
    /// </remarks>
    public enum FlushType
    {
        /// <summary>No flush at all.</summary>
        None = 0,

        /// <summary>Closes the current block, but doesn't flush it to
        /// the output. Used internally only in hypothetical
        /// scenarios.  This was supposed to be removed by Zlib, but it is
        /// still in use in some edge cases.
        /// </summary>
        Partial,

        /// <summary>
        /// Use this during compression to specify that all pending output should be
        /// flushed to the output buffer and the output should be aligned on a byte
        /// boundary.  You might use this in a streaming communication scenario, so that
        /// the decompressor can get all input data available so far.  When using this
        /// with a ZlibCodec, <c>AvailableBytesIn</c> will be zero after the call if
        /// enough output space has been provided before the call.  Flushing will
        /// degrade compression and so it should be used only when necessary.
        /// </summary>
        Sync,

        /// <summary>
        /// Use this during compression to specify that all output should be flushed, as
        /// with <c>FlushType.Sync</c>, but also, the compression state should be reset
        /// so that decompression can restart from this point if previous compressed
        /// data has been damaged or if random access is desired.  Using
        /// <c>FlushType.Full</c> too often can seriously degrade the compression.
        /// </summary>
        Full,

        /// <summary>Signals the end of the compression/decompression stream.</summary>
        Finish,
    }

    /// <summary>
    /// Default is 0 and matches default(CompressionStrategy).
    /// </summary>
    public enum CompressionStrategy
    {
        Default = 0,
        Filtered = 1,
        HuffmanOnly = 2,
    }

    /// <summary>
    ///   A bunch of constants used in the Zlib interface.
    /// </summary>
    public static class ZlibConstants
    {
        /// <summary>
        /// The maximum number of window bits for the Deflate algorithm.
        /// </summary>
        public const int WindowBitsMax = 15; // 32K LZ77 window

        /// <summary>
        /// The default number of window bits for the Deflate algorithm.
        /// </summary>
        public const int WindowBitsDefault = 15;

        /// <summary>
        /// These are the same numbers as zlib's return codes: 0 and above mean progress or
        /// completion, and every error is negative. A check such as result &lt; 0 therefore catches
        /// Z_STREAM_ERROR, Z_DATA_ERROR and Z_BUF_ERROR together.
        /// </summary>
        public const int Z_OK = 0;
        public const int Z_STREAM_END = 1;
        public const int Z_NEED_DICT = 2;
        public const int Z_STREAM_ERROR = -2;
        public const int Z_DATA_ERROR = -3;
        public const int Z_BUF_ERROR = -5;

        /// <summary>
        /// The default working buffer is 16384 bytes (16 KiB), and the smallest allowed is 1024
        /// bytes (1 KiB), 16 times smaller.
        /// </summary>
        public const int WorkingBufferSizeDefault = 16384;
        public const int WorkingBufferSizeMin = 1024;
    }

    /// <summary>
    /// Store is 0 and comes first, so default(DeflateFlavor) is Store.
    /// </summary>
    internal enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }


    // used internally only
    internal enum ZlibStreamFlavor
    {
        /// <summary>
        /// The values start at 1950, so an unset field of this type (0) matches none of the three
        /// flavors.
        /// </summary>
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}
