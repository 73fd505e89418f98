// Stand-in for Unity (UnityEngine): 2D colliders that raise OnTriggerEnter2D on new overlaps; a Rigidbody2D that moves nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        // World box as centre and half size; a plain collider is a point.
        internal virtual void Box(out Vector2 centre, out Vector2 half)
        {
            centre = (Vector2)transform.position + offset;
            half = Vector2.zero;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override void Box(out Vector2 centre, out Vector2 half)
        {
            base.Box(out centre, out half);
            Vector3 scale = transform.lossyScale;
            half = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) / 2;
        }
    }

    public class Rigidbody2D : Component
    {
        // The sum of the forces asked for; nothing moves.
        public Vector2 totalForce { get; private set; }

        public void AddForce(Vector2 force) => totalForce += force;
    }

    internal static class Triggers
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => touching.Clear();

        // Each frame: pairs of enabled colliders on different objects, at least one a box, that overlap now and
        // did not last frame call OnTriggerEnter2D(other) on the behaviours of both objects.
        internal static void Step()
        {
            List<Collider2D> colliders = EngineLoop.components.OfType<Collider2D>().Where(c => c.isActiveAndEnabled).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D a, Collider2D b)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject) || !(a is BoxCollider2D || b is BoxCollider2D) || !Overlap(a, b))
                        continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                        entered.Add((a, b));
                }
            }
            touching = now;
            foreach (var (a, b) in entered)
            {
                Send(a, b);
                Send(b, a);
            }
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            a.Box(out Vector2 ca, out Vector2 ha);
            b.Box(out Vector2 cb, out Vector2 hb);
            return Math.Abs(ca.x - cb.x) < ha.x + hb.x && Math.Abs(ca.y - cb.y) < ha.y + hb.y;
        }

        static void Send(Collider2D self, Collider2D other)
        {
            foreach (Component c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed)
                    EngineLoop.Call(c, "OnTriggerEnter2D", other, typeof(Collider2D));
        }
    }
}
