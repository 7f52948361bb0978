// Stands in for UnityEngine.LineRenderer: keeps the points of the line it is given; nothing is drawn.
namespace UnityEngine
{
    public class LineRenderer : Component
    {
        Vector3[] _points = new Vector3[0];
        public int positionCount { get => _points.Length; set => System.Array.Resize(ref _points, value); }
        public void SetPosition(int index, Vector3 position) => _points[index] = position;
    }
}
