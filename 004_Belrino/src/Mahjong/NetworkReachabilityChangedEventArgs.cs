/*
 * Event payload carrying the new Unity NetworkReachability value, set by the constructor and still
 * settable afterwards.
 */
namespace Belrino.Mahjong
{
    public class NetworkReachabilityChangedEventArgs : System.EventArgs
    {
        public NetworkReachabilityChangedEventArgs(UnityEngine.NetworkReachability networkReachability)
        {
            NetworkReachability = networkReachability;
        }

        public UnityEngine.NetworkReachability NetworkReachability { get; set; }
    }
}
