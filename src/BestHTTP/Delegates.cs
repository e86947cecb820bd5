/*
 * Declares the callback signatures the HTTP client invokes. They cover upload and download
 * progress, header iteration, request completion, a hook just before headers go out, and an
 * internal callback that passes back a recycled connection.
 */
using System.Collections.Generic;

namespace BestHTTP
{
    internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);

    /// <summary>
    /// A delegate for notification-based download progress reporting.
    /// </summary>
    /// <param name="originalRequest">The original HTTPRequest that this event comes from.</param>
    /// <param name="downloaded">How many bytes(uploaded so far).</param>
    /// <param name="downloadLength">The length of the the data to download. if it's unknown then it's negative!</param>
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    /// <summary>
    /// A delegate for notification-based upload progress reporting.
    /// </summary>
    /// <param name="originalRequest">The original HTTPRequest that this event comes from.</param>
    /// <param name="uploaded">How many bytes uploaded so far</param>
    /// <param name="uploadLength">The length of the data uploading. if it's unknown then it's negative!</param>
    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);

    /// <summary>
    /// A delegate to help iterating throuh received headers.
    /// </summary>
    /// <param name="header">Unprocessed, original header.</param>
    /// <param name="values">The iterated collection of header values.</param>
    public delegate void OnHeaderEnumerationDelegate(string header, List<string> values);

    /// <summary>
    /// A delegate (similar to the UnityEvents) what will be called when a request is finished.
    /// </summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest,
        HTTPResponse response);

    /// <summary>
    /// A delegate that's called just before sending the request.
    /// </summary>
    public delegate void OnBeforeHeaderSendDelegate(HTTPRequest req);
}
