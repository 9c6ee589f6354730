// Stand-in for the Unity engine (UnityEngine): physics, as far as the scripts use it — a
// rigidbody moves by its velocity, and box colliders in the XY plane report trigger enter and exit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Moves non-kinematic rigidbodies by their velocity on each Step, then builds oriented
    /// rectangles from enabled box colliders and tests them in pairs, keeping the touching pairs
    /// between steps so it can send trigger exit and enter messages.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled = true;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb)
                        return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center = Vector3.zero;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    static class Physics
    {
        static readonly Dictionary<long, KeyValuePair<Collider, Collider>> touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        struct Box
        {
            public Collider collider;
            public Rigidbody body;
            public Vector2 c, u, v; // centre and the two half-axes
            public float radius;
        }

        internal static void Clear() { touching.Clear(); }

        static bool Live(Component c)
        {
            return c && c.gameObject.activeInHierarchy;
        }

        internal static void Step()
        {
            List<Box> boxes = new List<Box>();
            IEnumerable<GameObject> all = EngineHost.AllSceneObjects();
            foreach (GameObject go in all)
            {
                if (!go.activeInHierarchy)
                    continue;
                Rigidbody rb = go.GetComponent<Rigidbody>();
                // Unlike Unity, no gravity is applied and nothing stops a body on contact:
                // position changes only by velocity times the fixed step.
                if (rb && !rb.isKinematic && rb.velocity != Vector3.zero)
                    go.transform.position += rb.velocity * Time.fixedDeltaTime;
            }
            foreach (GameObject go in all)
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (BoxCollider col in go.GetComponents<BoxCollider>())
                {
                    if (!col.enabled)
                        continue;
                    Transform t = col.transform;
                    Vector3 scale = t.lossyScale;
                    Quaternion r = t.rotation;
                    Box b = new Box();
                    b.collider = col;
                    b.body = col.attachedRigidbody;
                    b.c = t.TransformPoint(col.center);
                    b.u = r * new Vector3(col.size.x * scale.x * 0.5f, 0f, 0f);
                    b.v = r * new Vector3(0f, col.size.y * scale.y * 0.5f, 0f);
                    b.radius = ((Vector3)b.u).magnitude + ((Vector3)b.v).magnitude;
                    boxes.Add(b);
                }
            }
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < boxes.Count; i++)
            {
                if (boxes[i].body == null)
                    continue;
                for (int j = 0; j < boxes.Count; j++)
                {
                    if (i == j || (boxes[j].body != null && (j < i || boxes[j].body == boxes[i].body)))
                        continue;
                    // Every overlapping pair with at least one rigidbody counts as a trigger
                    // contact here, while Unity sends OnTriggerEnter only when one of the two
                    // colliders is a trigger.
                    if (!Overlap(boxes[i], boxes[j]))
                        continue;
                    long key = Key(boxes[i].collider, boxes[j].collider);
                    now.Add(key);
                    if (!touching.ContainsKey(key))
                    {
                        KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(boxes[i].collider, boxes[j].collider);
                        touching[key] = pair;
                        entered.Add(pair);
                    }
                }
            }
            List<KeyValuePair<Collider, Collider>> left = new List<KeyValuePair<Collider, Collider>>();
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> t in new List<KeyValuePair<long, KeyValuePair<Collider, Collider>>>(touching))
            {
                if (now.Contains(t.Key))
                    continue;
                touching.Remove(t.Key);
                left.Add(t.Value);
            }
            // As PhysX reports them: pairs lost in the step before pairs found.
            foreach (KeyValuePair<Collider, Collider> pair in left)
                Tell(pair, "OnTriggerExit");
            foreach (KeyValuePair<Collider, Collider> pair in entered)
                Tell(pair, "OnTriggerEnter");
        }

        static void Tell(KeyValuePair<Collider, Collider> pair, string message)
        {
            if (Live(pair.Key) && Live(pair.Value))
                EngineHost.SendToObject(pair.Key.gameObject, message, pair.Value);
            if (Live(pair.Key) && Live(pair.Value))
                EngineHost.SendToObject(pair.Value.gameObject, message, pair.Key);
        }

        static long Key(Collider a, Collider b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | y : (y << 32) | x;
        }

        // Separating axes of two oriented rectangles.
        static bool Overlap(Box a, Box b)
        {
            Vector2 d = b.c - a.c;
            float dist = ((Vector3)d).magnitude;
            if (dist > a.radius + b.radius)
                return false;
            foreach (Vector2 axis in new[] { a.u, a.v, b.u, b.v })
            {
                float len = ((Vector3)axis).magnitude;
                if (len < 1E-6f)
                    continue;
                Vector2 n = new Vector2(axis.x / len, axis.y / len);
                float ra = Math.Abs(Dot(a.u, n)) + Math.Abs(Dot(a.v, n));
                float rb = Math.Abs(Dot(b.u, n)) + Math.Abs(Dot(b.v, n));
                if (Math.Abs(Dot(d, n)) >= ra + rb)
                    return false;
            }
            return true;
        }

        static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
    }
}
