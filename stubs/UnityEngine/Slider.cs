// Stands in for UnityEngine.UI.Slider: a selectable bar whose value runs from 0 to 1 (the default
// range). Nothing is drawn and it takes no drag.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }
}
