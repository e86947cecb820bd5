namespace BestHTTP.Forms
{
    /// <summary>
    /// Describes ways how to send forms over a HTTP request.
    /// </summary>
    public enum HTTPFormUsage
    {
        /// <summary>
        /// Detects the correct encoding based on the HTTP method and form's fields.
        /// </summary>
        Automatic,

        /// <summary>
        /// application/x-www-form-urlencoded
        /// </summary>
        UrlEncoded,

        /// <summary>
        /// multipart/form-data
        /// </summary>
        Multipart,

        /// <summary>
        /// application/json
        /// </summary>
        RawJSon
    }
}
