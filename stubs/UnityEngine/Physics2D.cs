// Stand-in for the engine's 2D physics, plain: bodies moved with gravity, axis-aligned collider
// bounds, trigger enter calls, resting on bodiless ground, and raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1;

        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0, 0, value);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal abstract (Vector2 min, Vector2 max) LocalBounds();

        // World bounds: the local shape through the transform, kept axis-aligned.
        internal (Vector2 min, Vector2 max) Bounds()
        {
            var (min, max) = LocalBounds();
            Vector2 a = transform.TransformPoint(new Vector3(min.x, min.y)), b = transform.TransformPoint(new Vector3(max.x, max.y));
            Vector2 c = transform.TransformPoint(new Vector3(min.x, max.y)), d = transform.TransformPoint(new Vector3(max.x, min.y));
            return (new Vector2(Math.Min(Math.Min(a.x, b.x), Math.Min(c.x, d.x)), Math.Min(Math.Min(a.y, b.y), Math.Min(c.y, d.y))),
                    new Vector2(Math.Max(Math.Max(a.x, b.x), Math.Max(c.x, d.x)), Math.Max(Math.Max(a.y, b.y), Math.Max(c.y, d.y))));
        }

        internal Rigidbody2D Body()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                if (body != null)
                    return body;
            }
            return null;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override (Vector2, Vector2) LocalBounds() => (offset - size * 0.5f, offset + size * 0.5f);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override (Vector2, Vector2) LocalBounds() => (offset - new Vector2(radius, radius), offset + new Vector2(radius, radius));
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0, 0.5f) };

        internal override (Vector2, Vector2) LocalBounds()
        {
            Vector2 min = points[0], max = points[0];
            foreach (Vector2 p in points)
            {
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
            return (min + offset, max + offset);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (Collider2D c in PlayerLoop.Find<Collider2D>())
                if (c.enabled)
                    list.Add(c);
            return list;
        }

        internal static void Simulate(float dt)
        {
            List<Collider2D> colliders = Colliders();
            foreach (Rigidbody2D body in PlayerLoop.Find<Rigidbody2D>())
            {
                body.velocity += gravity * body.gravityScale * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
                if (body.angularVelocity != 0)
                    body.rotation += body.angularVelocity * dt;
                if (body.velocity.y <= 0)
                    Rest(body, colliders);
            }

            var bounds = colliders.ConvertAll(c => c.Bounds());
            var bodies = colliders.ConvertAll(c => c.Body());
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject)
                        continue;
                    if (bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j] || !Overlap(bounds[i], bounds[j]))
                        continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        Enter(a, b);
                        Enter(b, a);
                    }
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Enter(Collider2D self, Collider2D other)
        {
            if (!self || !other || !self.enabled || !other.enabled)
                return;
            foreach (MonoBehaviour b in self.GetComponents<MonoBehaviour>())
                PlayerLoop.Invoke(b, "OnTriggerEnter2D", other);
        }

        // A body whose solid collider meets a solid collider without a body lies on top of it.
        static void Rest(Rigidbody2D body, List<Collider2D> colliders)
        {
            foreach (Collider2D own in body.GetComponents<Collider2D>())
            {
                if (own.isTrigger || !own.enabled)
                    continue;
                foreach (Collider2D ground in colliders)
                {
                    if (ground.isTrigger || ground.Body() != null)
                        continue;
                    var (min, max) = own.Bounds();
                    var (groundMin, groundMax) = ground.Bounds();
                    if (Overlap((min, max), (groundMin, groundMax)))
                    {
                        body.transform.position += Vector3.up * (groundMax.y - min.y);
                        body.velocity = Vector2.zero;
                        body.angularVelocity = 0;
                    }
                }
            }
        }

        static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b)
        {
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        }

        // A zero direction finds the collider under a point; otherwise the nearest collider along the ray.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            var hit = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                var (min, max) = c.Bounds();
                float t;
                if (direction == Vector2.zero)
                {
                    if (!Overlap((min, max), (origin, origin)) || hit.collider != null && hit.collider.transform.position.z <= c.transform.position.z)
                        continue;
                    t = 0;
                }
                else if (!Enters(origin, direction.normalized, min, max, out t) || t > distance || t >= hit.distance)
                    continue;
                hit = new RaycastHit2D { collider = c, point = origin + direction.normalized * t, distance = t };
            }
            return hit;
        }

        // Slab test of a ray against a box: where the ray first enters it (0 when it starts inside).
        static bool Enters(Vector2 o, Vector2 d, Vector2 min, Vector2 max, out float t)
        {
            float near = 0, far = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Math.Abs(da) < 1e-8f)
                {
                    if (oa < lo || oa > hi)
                    {
                        t = 0;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            t = near;
            return near <= far;
        }
    }
}
