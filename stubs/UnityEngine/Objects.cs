// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and behaviours,
// just enough for the project's scripts to run outside Unity. Not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string mName;
        public virtual string name { get { return mName; } set { mName = value; } }

        /// <summary>
        /// Both overloads cast the original to GameObject, so passing a component throws an
        /// InvalidCastException here, whereas Unity clones the component's whole object and returns
        /// the matching copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)Engine.Clone((GameObject)(Object)original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)(Object)Engine.Clone((GameObject)(Object)original, position, rotation);
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed here; a component fails the cast and throws,
            // whereas Unity removes just that component.
            Engine.Destroy((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mDestroyed;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string iName, params Type[] iComponents)
        {
            name = iName;
            transform = iComponents.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            attach(transform);
            Engine.sObjects.Add(this);
            foreach (Type type in iComponents.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return mActiveSelf && !mDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal void attach(Component iComponent)
        {
            iComponent.gameObject = this;
            mComponents.Add(iComponent);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// On an object active in the hierarchy a behaviour gets Awake and OnEnable at once.
        /// </summary>
        public Component AddComponent(Type iType)
        {
            var component = (Component)Activator.CreateInstance(iType, true);
            attach(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
            {
                Engine.Enable(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return GetComponent(typeof(T)) as T;
        }

        public Component GetComponent(Type iType)
        {
            return mComponents.FirstOrDefault(c => iType.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>() where T : class
        {
            return mComponents.OfType<T>().ToArray();
        }

        /// <summary>
        /// Awake (the first time) and OnEnable, or OnDisable and the end of its coroutines, go to
        /// each behaviour whose object enters or leaves the active hierarchy.
        /// </summary>
        public void SetActive(bool iValue)
        {
            if (mActiveSelf == iValue)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            mActiveSelf = iValue;
            if (wasActive != activeInHierarchy)
            {
                Engine.Activate(this, !wasActive);
            }
        }

        /// <summary>
        /// The first object active in the hierarchy with that name.
        /// </summary>
        public static GameObject Find(string iName)
        {
            // The name is compared whole, so a path with slashes finds nothing here, whereas
            // Unity's GameObject.Find also follows such paths.
            return Engine.sObjects.FirstOrDefault(go => go.name == iName && go.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string iTag)
        {
            return FindGameObjectsWithTag(iTag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string iTag)
        {
            // A tag that is not defined gives an empty result here, unlike Unity, which throws.
            return Engine.sObjects.Where(go => go.tag == iTag && go.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        private static int sNextId;
        internal readonly int mId = ++sNextId;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type iType)
        {
            return gameObject.GetComponent(iType);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: setting it sends no OnEnable or OnDisable, unlike Unity's enabled
        /// property on a MonoBehaviour.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;

        /// <summary>
        /// Runs to the first yield at once.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator iRoutine)
        {
            var coroutine = new Coroutine(this, iRoutine);
            Engine.sCoroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        public Coroutine StartCoroutine(string iMethodName)
        {
            return StartCoroutine((IEnumerator)Engine.Send(this, iMethodName));
        }

        public void StopCoroutine(Coroutine iCoroutine)
        {
            iCoroutine.mDone = true;
        }

        public void InvokeRepeating(string iMethodName, float iDelay, float iRate)
        {
            Engine.sInvokes.Add(new Engine.Invoke { Owner = this, Method = iMethodName, Next = Time.time + iDelay, Rate = iRate });
        }

        public void CancelInvoke()
        {
            Engine.sInvokes.RemoveAll(x => x.Owner == this);
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        public WaitForSeconds(float iSeconds)
        {
            mSeconds = iSeconds;
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal readonly IEnumerator mRoutine;
        internal bool mDone;
        internal float mWaitUntil;
        internal Coroutine mWaitFor;
        internal int mSteppedFrame;

        internal Coroutine(MonoBehaviour iOwner, IEnumerator iRoutine)
        {
            mOwner = iOwner;
            mRoutine = iRoutine;
        }
    }

    public class Transform : Component
    {
        internal Transform mParent;
        internal List<Transform> mChildren = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); }
        }

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return mChildren.Count; } }

        public Vector3 TransformPoint(Vector3 iPoint)
        {
            var point = localPosition + localRotation * Vector3.Scale(localScale, iPoint);
            return mParent == null ? point : mParent.TransformPoint(point);
        }

        public Vector3 InverseTransformPoint(Vector3 iPoint)
        {
            var point = mParent == null ? iPoint : mParent.InverseTransformPoint(iPoint);
            var local = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }

        public void SetParent(Transform iParent)
        {
            SetParent(iParent, true);
        }

        /// <summary>
        /// With worldPositionStays the world position, rotation and scale are kept; else the local ones.
        /// </summary>
        public void SetParent(Transform iParent, bool iWorldPositionStays)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            if (mParent != null)
            {
                mParent.mChildren.Remove(this);
            }
            mParent = iParent;
            if (iParent != null)
            {
                iParent.mChildren.Add(this);
            }
            if (iWorldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                var parentScale = iParent == null ? new Vector3(1f, 1f, 1f) : iParent.lossyScale;
                localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
        }

        public Transform GetChild(int iIndex)
        {
            return mChildren[iIndex];
        }

        /// <summary>
        /// A direct child of that name, active or not.
        /// </summary>
        public Transform Find(string iName)
        {
            // A path with slashes matches no child here, whereas Unity's Transform.Find follows it
            // down the hierarchy.
            return mChildren.FirstOrDefault(t => t.name == iName);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin;
        public Vector2 anchorMax = new Vector2(1f, 1f);
        public Vector2 sizeDelta;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class MultilineAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so adding the component adds no required component here, unlike
        /// Unity.
        /// </summary>
        public RequireComponent(Type iType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public int order;

        public DefaultExecutionOrder(int iOrder)
        {
            order = iOrder;
        }
    }
}
