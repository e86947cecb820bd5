#pragma warning disable
using BestHTTP.Extensions;
#pragma warning restore

namespace BestHTTP
{
    /// <summary>
    /// Internal enum to represent the underlying connection's state.
    /// </summary>
    enum HTTPConnectionStates
    {
        Initial,
        Processing,
        Redirected,
        Upgraded,
        WaitForProtocolShutdown,
        WaitForRecycle,
        Free,
        AbortRequested,
        TimedOut,
        Closed
    }

    /// <summary>
    /// Standard HTTP methods
    /// http://tools.ietf.org/html/rfc2616#section-9
    /// </summary>
    public enum HTTPMethods : byte
    {
        /// <summary>
        /// The byte base type keeps each method in one byte; the values run from Get = 0 to Options
        /// = 7 in declaration order.
        /// </summary>
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch,
        Merge,
        Options
    }

    /// <summary>
    /// The different states of an HTTPRequest.
    /// </summary>
    public enum HTTPRequestStates
    {
        /// <summary>
        /// Initial is 0, so a request state that has never been set reads as Initial.
        /// </summary>
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    /// <summary>
    /// Full constructed protocols.
    /// </summary>
    public enum SupportedProtocols
    {
        Unknown,
        HTTP
    }

    /// <summary>
    /// Describes the internal state of a request.
    /// </summary>
    enum RetryCauses
    {
        None,
        Reconnect,
        Authenticate
    }
}
