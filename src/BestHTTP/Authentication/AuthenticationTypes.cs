/*
 * The authentication schemes are numbered 0 to 2, and Unknown is the default zero.
 */
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,
        Digest
    }
}
