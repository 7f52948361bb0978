// Stands in for UnityEngine.Collider2D, the base of the 2D physics shapes: a Behaviour that can be
// switched off. Its contacts are the trigger check of Triggers.cs.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        static Collider2D() => Triggers.Start();
    }
}
