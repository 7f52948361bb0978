// Stands in for UnityEngine.BoxCollider: a box-shaped 3D physics shape (see Collider.cs).
namespace UnityEngine
{
    public class BoxCollider : Collider { }
}
