// Stand-in for UnityEngine.Rendering.SortingGroup: keeps the sorting order it is given; nothing is rendered.
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}
