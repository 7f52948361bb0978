// Stands in for UnityEngine.CapsuleCollider: a capsule-shaped 3D physics shape (see Collider.cs);
// its bounds are its object's rect.
namespace UnityEngine
{
    public class CapsuleCollider : Collider { }
}
