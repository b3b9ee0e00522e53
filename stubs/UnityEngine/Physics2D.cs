// Plain stand-in for Unity's engine (UnityEngine): 2D bodies and colliders as state, overlap tests, trigger messages, point raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Nothing is simulated: forces are only summed into totalForce.
    public class Rigidbody2D : Component
    {
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1f;
        public Vector2 totalForce { get; set; }
        public void AddForce(Vector2 force) => totalForce += force;
    }

    // Shapes live in world space: the transform's position plus offset, scaled by lossyScale x/y; rotation and z ignored.
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        internal Vector2 Center()
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
        }
        internal Vector2 Scale() { var s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); }
        internal abstract bool Contains(Vector2 point);
        public bool IsTouching(Collider2D collider) => Physics2D.Usable(this) && Physics2D.Usable(collider) && Physics2D.Overlap(this, collider);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal Vector2 Half() { var s = Scale(); return new Vector2(size.x * s.x / 2, size.y * s.y / 2); }
        internal override bool Contains(Vector2 p)
        {
            Vector2 c = Center(), h = Half();
            return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius() { var s = Scale(); return radius * Math.Max(s.x, s.y); }
        internal override bool Contains(Vector2 p) => (p - Center()).sqrMagnitude <= WorldRadius() * WorldRadius();
    }

    public struct ContactPoint2D
    {
        public Vector2 normal { get; internal set; }
    }

    // The type exists for the scripts' collision handlers; this stand-in never sends collisions.
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        internal static readonly Dictionary<(long, long), (Collider2D a, Collider2D b)> touching = new Dictionary<(long, long), (Collider2D, Collider2D)>();

        internal static bool Usable(Collider2D c) => c != null && c.enabled && c.gameObject.activeInHierarchy && !c.gameObject.isAsset;

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                float r = ca.WorldRadius() + cb.WorldRadius();
                return (ca.Center() - cb.Center()).sqrMagnitude < r * r;
            }
            if (a is BoxCollider2D ba && b is BoxCollider2D bb)
            {
                Vector2 d = ba.Center() - bb.Center(), h = ba.Half() + bb.Half();
                return Math.Abs(d.x) < h.x && Math.Abs(d.y) < h.y;
            }
            var box = a as BoxCollider2D ?? b as BoxCollider2D;
            var circle = a as CircleCollider2D ?? b as CircleCollider2D;
            if (box == null || circle == null) return false;
            Vector2 bc = box.Center(), bh = box.Half(), cc = circle.Center();
            var nearest = new Vector2(Mathf.Clamp(cc.x, bc.x - bh.x, bc.x + bh.x), Mathf.Clamp(cc.y, bc.y - bh.y, bc.y + bh.y));
            float cr = circle.WorldRadius();
            return (cc - nearest).sqrMagnitude < cr * cr;
        }

        // With a zero direction (the only use here) this is a point query: the enabled colliders of active objects
        // that contain the point; the hit is the one nearest the camera (smallest world z), ties by creation order.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D best = null;
            float bestZ = 0;
            foreach (var c in Engine.colliders)
            {
                if (!Usable(c) || !c.Contains(origin)) continue;
                float z = c.transform.position.z;
                if (best == null || z < bestZ) { best = c; bestZ = z; }
            }
            return new RaycastHit2D { collider = best, point = origin };
        }

        // Each frame: pairs of usable colliders, one at least a trigger, that overlap get Enter the first frame and
        // Stay after; Exit when they stop overlapping or one is disabled, deactivated or destroyed.
        internal static void SendTriggers()
        {
            var live = Engine.colliders.FindAll(Usable);
            var bodies = live.ConvertAll(Body);
            var now = new Dictionary<(long, long), (Collider2D a, Collider2D b)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    bool sameBody = a.gameObject == b.gameObject || (bodies[i] != null && bodies[i] == bodies[j]);
                    if ((a.isTrigger || b.isTrigger) && !sameBody && Overlap(a, b)) now[(a.id, b.id)] = (a, b);
                }
            var before = new Dictionary<(long, long), (Collider2D a, Collider2D b)>(touching);
            touching.Clear();
            foreach (var kv in now) touching[kv.Key] = kv.Value;
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key)) Message(kv.Value.a, kv.Value.b, "OnTriggerExit2D");
            foreach (var kv in now)
                Message(kv.Value.a, kv.Value.b, before.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
        }

        // The body a collider belongs to: a Rigidbody2D on its object or the nearest ancestor. One body's colliders never meet.
        static Rigidbody2D Body(Collider2D c)
        {
            for (var t = c.transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody2D>(); if (rb != null) return rb; }
            return null;
        }

        static void Message(Collider2D a, Collider2D b, string name)
        {
            if (!a.IsDead && a.gameObject.activeInHierarchy) Engine.SendToObject(a.gameObject, name, b);
            if (!b.IsDead && b.gameObject.activeInHierarchy) Engine.SendToObject(b.gameObject, name, a);
        }
    }
}
