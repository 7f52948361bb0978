// Stands in for UnityEngine.Collider, the base of the 3D physics shapes, which can be switched off.
// No physics runs here, so no trigger or collision message is ever sent.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
}
