// Stand-in for the Unity engine's physics, meshes, rendering components and navigation
// (UnityEngine, UnityEngine.AI): gravity and velocity, sphere-like trigger contacts, nav agents that
// walk straight to their destination. Nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;

        internal void Step()
        {
            if (isKinematic)
            {
                return;
            }
            if (useGravity)
            {
                // Gravity is a fixed 9.81 downward here and the step uses Time.deltaTime, whereas
                // Unity applies Physics.gravity on each fixed step.
                velocity.y -= 9.81f * Time.deltaTime;
            }
            transform.position += velocity * Time.deltaTime;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        protected virtual float radius0 { get { return 0.5f; } }

        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius0 * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;

        protected override float radius0 { get { return radius; } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        private int[][] mTriangles = new int[0][];

        public int subMeshCount
        {
            get { return mTriangles.Length; }
            set { mTriangles = Enumerable.Range(0, value).Select(i => i < mTriangles.Length ? mTriangles[i] : new int[0]).ToArray(); }
        }

        public int[] GetTriangles(int iSubMesh)
        {
            return (int[])mTriangles[iSubMesh].Clone();
        }

        public void SetTriangles(int[] iTriangles, int iSubMesh)
        {
            mTriangles[iSubMesh] = (int[])iTriangles.Clone();
        }

        internal Mesh Copy()
        {
            var copy = new Mesh { name = name, vertices = (Vector3[])vertices.Clone(), normals = (Vector3[])normals.Clone() };
            copy.mTriangles = mTriangles.Select(t => (int[])t.Clone()).ToArray();
            return copy;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        private bool mOwnMesh;

        /// <summary>
        /// The object's own copy of the shared mesh, made on first access.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (!mOwnMesh)
                {
                    sharedMesh = sharedMesh.Copy();
                    mOwnMesh = true;
                }
                return sharedMesh;
            }
        }
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
    }

    public class Camera : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
    }

    public class NavMeshSurface : Behaviour
    {
        internal static bool sBuilt;

        public void BuildNavMesh()
        {
            sBuilt = true;
        }
    }

    /// <summary>
    /// On the nav mesh an enabled agent walks straight over the ground to its destination; there
    /// are no walls.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        private Vector3 mDestination;
        private bool mHasDestination;

        public Vector3 destination
        {
            get { return mDestination; }
            set
            {
                mDestination = value;
                mHasDestination = true;
            }
        }

        public bool pathPending { get { return false; } }
        /// <summary>
        /// True for every agent once any surface has been built, wherever the agent stands; in
        /// Unity it depends on the agent's position.
        /// </summary>
        public bool isOnNavMesh { get { return NavMeshSurface.sBuilt; } }

        public float remainingDistance
        {
            get { return mHasDestination ? groundOffset().magnitude : 0f; }
        }

        private Vector3 groundOffset()
        {
            Vector3 offset = mDestination - transform.position;
            offset.y = 0f;
            return offset;
        }

        public bool Raycast(Vector3 iTargetPosition, out NavMeshHit oHit)
        {
            oHit = new NavMeshHit();
            return false;
        }

        internal void Step()
        {
            if (!enabled || !isOnNavMesh || !mHasDestination)
            {
                return;
            }
            Vector3 offset = groundOffset();
            float step = speed * Time.deltaTime;
            float distance = offset.magnitude;
            transform.position += distance <= step ? offset : offset / distance * step;
        }
    }
}
