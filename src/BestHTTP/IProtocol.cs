/*
 * Defines a contract that reports whether a protocol is closed and exposes a HandleEvents call.
 */
namespace BestHTTP
{
    public interface IProtocol
    {
        bool IsClosed { get; }

        void HandleEvents();
    }
}
