// Stand-in for the TinyJSON library (namespace TinyJSON). The game's analytics data files import it but call none of
// it (they build LitJson data), so it holds only an empty marker class.
namespace TinyJSON
{
    public static class JSON
    {
    }
}
