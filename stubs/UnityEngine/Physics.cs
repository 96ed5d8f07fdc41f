// Stand-in for Unity's 2D physics: gravity on Rigidbody2D, box bounds, enter messages when two
// colliders begin to overlap, and OverlapPoint. No forces or contact response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual Vector2 LocalSize => Vector2.zero;

        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(LocalSize, transform.lossyScale));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalSize => size;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        private static List<Collider2D> Active() =>
            Engine.Live<Collider2D>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();

        internal static void Step(float deltaTime)
        {
            foreach (var body in Engine.Live<Rigidbody2D>().Where(b => b.gameObject.activeInHierarchy))
            {
                body.velocity += gravity * body.gravityScale * deltaTime;
                body.transform.position += (Vector3)(body.velocity * deltaTime);
            }
            var colliders = Active();
            var now = new HashSet<(Collider2D, Collider2D)>();
            // Any two colliders are tested, with no Rigidbody2D needed, whereas Unity reports a
            // contact only when at least one of the pair has a Rigidbody2D.
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (colliders[i].bounds.Intersects(colliders[j].bounds)) now.Add((colliders[i], colliders[j]));
            // Only enter messages go out, while Unity also sends the Stay and Exit messages for
            // pairs that keep touching or part.
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                // A message handler may have disabled or destroyed one of the pair meanwhile.
                if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    SendAll(a.gameObject, "OnTriggerEnter2D", b);
                    SendAll(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    SendAll(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
                    SendAll(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void SendAll(GameObject target, string message, object argument)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList()) Engine.Send(behaviour, message, argument);
        }

        /// <summary>The collider under a point; the newest object first, as the one drawn on top.</summary>
        public static Collider2D OverlapPoint(Vector2 point) =>
            Active().LastOrDefault(c => c.bounds.Contains(point));
    }
}
