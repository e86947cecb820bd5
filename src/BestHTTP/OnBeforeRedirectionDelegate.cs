using BestHTTP.Extensions;

using BestHTTP.Authentication;

namespace BestHTTP
{
    /// <summary>
    /// This delegate is called before a new, redirected request is sent. It's a way to modify the request before it's sent, or forget about it. Return true if you want to send it.
    /// </summary>
    /// <param name="originalRequest">The original request that will be redirected.</param>
    /// <param name="response">The response of the original request with headers, body, etc.</param>
    /// <param name="redirectUri">The URI of the redirection.</param>
    public delegate bool
        OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, System.Uri redirectUri);
}
