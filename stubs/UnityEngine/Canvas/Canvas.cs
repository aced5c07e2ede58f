// Stand-in for UnityEngine.Canvas and CanvasGroup: the values a UI root and a group of widgets hold.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool blocksRaycasts { get; set; } = true;
        float m_Alpha = 1f;
    }
}
