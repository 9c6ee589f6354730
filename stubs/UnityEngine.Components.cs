// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.U2D, UnityEngine.Events,
// UnityEngine.EventSystems): renderers, audio, camera, screen capture, particles and UI widgets.
// Nothing is drawn or heard; each keeps the state the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute { }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public float characterSize = 1f;
        public int fontSize;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    // Nothing is rendered, so the screenshot is a blank 1x1 white PNG, saved where the phone saves
    // it: a relative name lands in the save folder.
    public static class ScreenCapture
    {
        static readonly byte[] blankPng = {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x02, 0x00, 0x00, 0x00, 0x90, 0x77, 0x53,
            0xDE, 0x00, 0x00, 0x00, 0x0C, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0xF8, 0xFF, 0xFF, 0x3F,
            0x00, 0x05, 0xFE, 0x02, 0xFE, 0x0D, 0xEF, 0x46, 0xB8, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E,
            0x44, 0xAE, 0x42, 0x60, 0x82
        };

        public static void CaptureScreenshot(string filename)
        {
            // Written at once, within the call; Unity writes the capture only after the current
            // frame has rendered.
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, filename), blankPng);
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public struct ParticleSystemGradient
    {
        public Gradient gradient;
        public ParticleSystemGradient(Gradient gradient) { this.gradient = gradient; }
        public static implicit operator ParticleSystemGradient(Gradient gradient) { return new ParticleSystemGradient(gradient); }
    }

    public class ParticleSystem : Component
    {
        // Unity hands out a view of the system's module: setting its members changes the system.
        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem system;
            public bool enabled
            {
                get { return system.colorOverLifetimeEnabled; }
                set { system.colorOverLifetimeEnabled = value; }
            }
            public ParticleSystemGradient color
            {
                get { return system.colorOverLifetimeColor; }
                set { system.colorOverLifetimeColor = value; }
            }
        }

        internal bool colorOverLifetimeEnabled;
        internal ParticleSystemGradient colorOverLifetimeColor;
        public float duration = 5f;

        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule { system = this }; } }
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        /// <summary>
        /// Always Loaded here; in Unity it follows the clip's actual loading.
        /// </summary>
        public AudioDataLoadState loadState = AudioDataLoadState.Loaded;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Plays nothing and does not check the clip, unlike Unity.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class TextAsset : Object
    {
        readonly byte[] content;
        public TextAsset(byte[] content) { this.content = content; }
        public byte[] bytes { get { return content; } }
        public string text { get { return WWW.Decode(content); } }
    }
}

namespace UnityEngine.U2D
{
    // The art is missing: each sprite asked for is a blank placeholder of that name.
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        public Sprite GetSprite(string name)
        {
            Sprite s;
            // Unity returns a new clone on each call and null for a name the atlas lacks; here any
            // name gives a sprite, and the same one every time.
            if (!sprites.TryGetValue(name, out s))
                sprites[name] = s = new Sprite { name = name };
            return s;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray())
                a();
        }
        internal override UnityEventBase Copy()
        {
            UnityEvent copy = (UnityEvent)MemberwiseClone();
            copy.listeners = new List<UnityAction>(listeners);
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        GameObject selected;

        internal static EventSystem Current()
        {
            // Unity creates no EventSystem by itself; here one is made and kept across scene loads
            // whenever none is current.
            if (!current)
            {
                GameObject go = new GameObject("EventSystem");
                DontDestroyOnLoad(go);
                current = go.AddComponent<EventSystem>();
            }
            return current;
        }

        public GameObject currentSelectedGameObject { get { return selected ? selected : null; } }
        public void SetSelectedGameObject(GameObject go) { selected = go; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class CanvasRenderer : Component
    {
        public float alpha = 1f;
        public void SetAlpha(float alpha) { this.alpha = alpha; }
    }

    public class Graphic : UIBehaviour
    {
        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }
        public Color color = Color.white;
        // Nothing is drawn: the fade lands on its alpha at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
