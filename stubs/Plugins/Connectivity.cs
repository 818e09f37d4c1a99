// Stand-in for Plugin.Connectivity: the console phone is always online (it talks to the server on this machine).
namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new Online();

        class Online : IConnectivity
        {
            /// <summary>
            /// Always true in this stub, unlike Plugin.Connectivity, which reports whether the
            /// device has a network.
            /// </summary>
            public bool IsConnected => true;
        }
    }
}
