// Stands in for UnityEngine.SpriteRenderer: the renderer of a 2D sprite in the scene, which can be
// switched off. Nothing is drawn.
namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public bool enabled { get; set; } = true;
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }
}
