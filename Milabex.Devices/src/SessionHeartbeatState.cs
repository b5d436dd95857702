/*
 * A mutable struct, so each copy has its own flag but all copies share one
 * CancellationTokenSource.
 */
namespace Milabex.Devices
{
    using System.Threading;

    public struct SessionHeartbeatState
    {
        public bool HeartbeatRunning;
        public CancellationTokenSource CancellationToken;
    }
}
