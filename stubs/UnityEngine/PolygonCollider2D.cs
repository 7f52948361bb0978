// Stands in for UnityEngine.PolygonCollider2D: a 2D physics shape (see Collider2D.cs); its bounds
// are its object's rect.
namespace UnityEngine
{
    public class PolygonCollider2D : Collider2D { }
}
