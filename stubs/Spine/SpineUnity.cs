// Stand-in for Spine.Unity: the game only imports the namespace (MenuUi) and uses none of its types.
namespace Spine.Unity
{
    internal static class NamespaceOnly { }
}
