// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): texts,
// images, sliders, buttons and the text mesh that mesh effects modify. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction iAction)
        {
            mListeners.Add(iAction);
        }

        public void Invoke()
        {
            foreach (UnityAction action in mListeners.ToArray())
            {
                action();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Color mColor = Color.white;
        internal bool mDirty = true;

        public Color color
        {
            get { return mColor; }
            set
            {
                mColor = value;
                SetAllDirty();
            }
        }

        public void SetAllDirty()
        {
            mDirty = true;
        }
    }

    /// <summary>
    /// Rebuilt by the engine when dirty: a quad per visible character, fontSize wide and high, as
    /// six vertices v0 v1 v2 v2 v3 v0 (v0 bottom left, v2 top right), passed through each enabled
    /// BaseMeshEffect on the object. The result stays in vertexStream.
    /// </summary>
    public class Text : Graphic
    {
        [SerializeField]
        private string mText = "";
        [SerializeField]
        private int mFontSize = 14;
        public List<UIVertex> vertexStream = new List<UIVertex>();

        public string text
        {
            get { return mText; }
            set
            {
                // Null is stored as given and read back as null in this stub, unlike Unity, which
                // stores an empty string instead; Rebuild reads null as empty.
                mText = value;
                SetAllDirty();
            }
        }

        public int fontSize
        {
            get { return mFontSize; }
            set
            {
                mFontSize = value;
                SetAllDirty();
            }
        }

        internal void Rebuild()
        {
            if (!mDirty)
            {
                return;
            }
            mDirty = false;
            var stream = new List<UIVertex>();
            float x = 0f, y = 0f, size = mFontSize;
            foreach (char c in mText ?? "")
            {
                if (c == '\n')
                {
                    x = 0f;
                    y -= size;
                    continue;
                }
                if (!char.IsWhiteSpace(c))
                {
                    var corners = new[] { new Vector3(x, y, 0f), new Vector3(x, y + size, 0f), new Vector3(x + size, y + size, 0f), new Vector3(x + size, y, 0f) };
                    stream.AddRange(new[] { 0, 1, 2, 2, 3, 0 }.Select(i => new UIVertex { position = corners[i] }));
                }
                x += size;
            }
            var helper = new VertexHelper(stream);
            foreach (BaseMeshEffect effect in gameObject.GetComponents<BaseMeshEffect>().Where(e => e.enabled))
            {
                effect.ModifyMesh(helper);
            }
            vertexStream = new List<UIVertex>();
            helper.GetUIVertexStream(vertexStream);
        }
    }

    public class Image : Graphic
    {
        /// <summary>
        /// A plain field in this stub, with no clamping and no redraw, unlike Unity, whose
        /// fillAmount property clamps the value to 0..1.
        /// </summary>
        public float fillAmount = 1f;
    }

    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// A plain field in this stub: nothing clamps it to a range or fires a change event, unlike
        /// Unity's Slider.value.
        /// </summary>
        public float value;
    }

    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public abstract class BaseMeshEffect : MonoBehaviour
    {
        public abstract void ModifyMesh(VertexHelper verts);
    }

    public class VertexHelper
    {
        private List<UIVertex> mStream;

        internal VertexHelper(List<UIVertex> iStream)
        {
            mStream = iStream;
        }

        public void GetUIVertexStream(List<UIVertex> oStream)
        {
            oStream.Clear();
            oStream.AddRange(mStream);
        }

        public void Clear()
        {
            mStream = new List<UIVertex>();
        }

        public void AddUIVertexTriangleStream(List<UIVertex> iStream)
        {
            mStream.AddRange(iStream);
        }
    }
}
