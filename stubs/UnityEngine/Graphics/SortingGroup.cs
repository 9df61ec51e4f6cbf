// Stand-in for UnityEngine.Rendering.SortingGroup: a plain holder of the sorting order.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}
