/*
 * Defines a contract for periodic update calls that pass a TimeSpan argument.
 */
using System;

namespace BestHTTP.Extensions
{
    /// <summary>
    /// Simple interface for OnUpdate calls.
    /// </summary>
    public interface IHeartbeat
    {
        void OnHeartbeatUpdate(TimeSpan dif);
    }
}
