// Stands in for UnityEngine.UI.ColorBlock: the tints of a Selectable's states (kept, not drawn).
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
    }
}
