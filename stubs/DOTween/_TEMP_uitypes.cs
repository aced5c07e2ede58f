// TEMPORARY: minimal UI/audio types until the real stand-ins land on main. Delete before the final commit.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour { public Color color = Color.white; }
}
namespace UnityEngine
{
    public class CanvasGroup : Component { public float alpha = 1; }
    public class SpriteRenderer : Component { public Color color = Color.white; }
    public class AudioSource : Component { public float volume = 1; }
}
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool GetFloat(string name, out float value) { value = 0; return true; }
        public bool SetFloat(string name, float value) => true;
    }
}
