// Stand-in for the Unity engine: box colliders, rigidbodies, contacts, triggers and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // The axis-aligned box of its object's world position and lossy scale.
    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        internal List<GameObject> touching = new List<GameObject>();
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>();

        static float[] Axes(Vector3 v) => new[] { v.x, v.y, v.z };
        static Vector3 Vector(float[] a) => new Vector3(a[0], a[1], a[2]);

        // How deep the two boxes overlap on each axis; they touch when all three are positive.
        static float[] Overlap(Collider a, Collider b)
        {
            float[] p = Axes(a.transform.position), q = Axes(b.transform.position), s = Axes(a.transform.lossyScale), t = Axes(b.transform.lossyScale);
            return Enumerable.Range(0, 3).Select(i => (s[i] + t[i]) / 2 - Math.Abs(p[i] - q[i])).ToArray();
        }

        internal static void Step()
        {
            var colliders = Object.FindObjectsOfType<Collider>();
            foreach (var body in colliders)
            {
                var rigidbody = body.GetComponent<Rigidbody>();
                if (rigidbody == null)
                {
                    continue;
                }
                var v = Axes(rigidbody.velocity);
                // Gravity acts on every rigidbody here, with no mass, drag or useGravity switch as
                // in Unity.
                v[1] -= 9.81f * Time.deltaTime;
                body.transform.position += Vector(v) * Time.deltaTime;
                var touching = new List<GameObject>();
                foreach (var other in colliders.Where(c => !c.isTrigger && c.transform.root != body.transform.root))
                {
                    var o = Overlap(body, other);
                    if (o.Min() > 0)
                    {
                        // Pushed out along the axis of least overlap, and that part of the velocity cleared.
                        int i = Array.IndexOf(o, o.Min());
                        var p = Axes(body.transform.position);
                        p[i] += p[i] < Axes(other.transform.position)[i] ? -o[i] : o[i];
                        body.transform.position = Vector(p);
                        v[i] = 0;
                        touching.Add(other.gameObject);
                    }
                }
                rigidbody.velocity = Vector(v);
                foreach (var g in touching)
                {
                    // Collision messages go only to the object with the rigidbody here; Unity also
                    // sends them to the other collider's object.
                    body.gameObject.Send(rigidbody.touching.Contains(g) ? "OnCollisionStay" : "OnCollisionEnter", new Collision { gameObject = g });
                }
                foreach (var g in rigidbody.touching.Except(touching))
                {
                    body.gameObject.Send("OnCollisionExit", new Collision { gameObject = g });
                }
                rigidbody.touching = touching;
            }

            // Exactly one of the two a trigger, under different roots, that start to overlap.
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Trigger pairs here need no rigidbody and get only OnTriggerEnter; Unity
                    // needs a rigidbody on one side and also sends OnTriggerStay and
                    // OnTriggerExit.
                    if (a.isTrigger != b.isTrigger && a.transform.root != b.transform.root && Overlap(a, b).Min() > 0)
                    {
                        now.Add((a, b));
                        if (!overlapping.Contains((a, b)))
                        {
                            a.gameObject.Send("OnTriggerEnter", b);
                            b.gameObject.Send("OnTriggerEnter", a);
                        }
                    }
                }
            }
            overlapping = now;
        }

        // Every active collider that the ray enters from outside within maxDistance.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            float[] o = Axes(origin), d = Axes(direction * (1 / direction.magnitude));
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                float[] p = Axes(c.transform.position), s = Axes(c.transform.lossyScale);
                float near = 0, far = maxDistance;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    float t1 = (p[i] - s[i] / 2 - o[i]) / d[i], t2 = (p[i] + s[i] / 2 - o[i]) / d[i];
                    if (Math.Min(t1, t2) > near)
                    {
                        near = Math.Min(t1, t2);
                        axis = i;
                    }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (axis >= 0 && near <= far)
                {
                    var n = new float[3];
                    n[axis] = -Math.Sign(d[axis]);
                    hits.Add(new RaycastHit { point = origin + Vector(d) * near, normal = Vector(n), distance = near });
                }
            }
            return hits.ToArray();
        }
    }
}
