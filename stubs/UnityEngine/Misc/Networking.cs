// Stand-in for UnityEngine.Networking: there is no network here; the game only imports the namespace.
namespace UnityEngine.Networking
{
    /// <summary>A web request: none is made on this device.</summary>
    public class UnityWebRequest
    {
    }
}
