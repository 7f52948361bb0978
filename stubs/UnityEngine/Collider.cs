// Stands in for UnityEngine.Collider, the base of the 3D physics shapes, which can be switched off.
// Its contacts are the trigger check of Triggers.cs; no collision message is ever sent.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        static Collider() => Triggers.Start();
    }
}
