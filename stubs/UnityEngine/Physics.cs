// Stand-in for Unity's meshes, colliders, camera and physics (UnityEngine): the raycast hits the
// real triangles of every active MeshCollider's sharedMesh, and the CharacterController stands on
// them.
using System;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        internal Vector3 min, max;
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];

        public Vector3[] vertices
        {
            get { return verts; }
            set
            {
                verts = value;
                min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                max = -min;
                foreach (Vector3 v in verts)
                {
                    min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                    max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
                }
            }
        }

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
        }

        /// <summary>
        /// This does nothing here, while Unity recalculates the normals from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void Optimize() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class MeshRenderer : Behaviour
    {
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool found = false;
            foreach (Component c in Engine.components)
            {
                MeshCollider col = c as MeshCollider;
                if (col == null || col.sharedMesh == null || !col.gameObject.activeInHierarchy)
                    continue;
                Mesh m = col.sharedMesh;
                // Only the collider's position is applied to the ray, not the rotation or scale
                // that Unity would use.
                Vector3 o = ray.origin - col.transform.position;
                if (!HitsBox(o, ray.direction, m.min, m.max, best))
                    continue;
                Vector3[] v = m.vertices;
                int[] t = m.triangles;
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    float d;
                    // Back faces count as hits too, while Unity's raycasts against a MeshCollider
                    // miss faces seen from behind.
                    if (HitsTriangle(o, ray.direction, v[t[i]], v[t[i + 1]], v[t[i + 2]], out d) && d <= best)
                    {
                        best = d;
                        found = true;
                        Vector3 n = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).normalized;
                        hitInfo.normal = Vector3.Dot(n, ray.direction) > 0 ? -n : n;
                        hitInfo.distance = d;
                        hitInfo.point = ray.origin + ray.direction * d;
                    }
                }
            }
            return found;
        }

        static bool HitsBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, float maxDistance)
        {
            float near = 0, far = maxDistance;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int a = 0; a < 3; a++)
            {
                if (Math.Abs(ds[a]) < 1e-9f)
                {
                    if (os[a] < mins[a] || os[a] > maxs[a])
                        return false;
                    continue;
                }
                float t1 = (mins[a] - os[a]) / ds[a], t2 = (maxs[a] - os[a]) / ds[a];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far + 1e-4f;
        }

        // Möller–Trumbore, both sides of the triangle.
        static bool HitsTriangle(Vector3 o, Vector3 d, Vector3 a, Vector3 b, Vector3 c, out float dist)
        {
            dist = 0;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 p = Vector3.Cross(d, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-9f)
                return false;
            Vector3 s = o - a;
            float u = Vector3.Dot(s, p) / det;
            if (u < -1e-5f || u > 1 + 1e-5f)
                return false;
            Vector3 q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(d, q) / det;
            if (v < -1e-5f || u + v > 1 + 1e-5f)
                return false;
            dist = Vector3.Dot(e2, q) / det;
            return dist >= 0;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                GameObject o = GameObject.FindGameObjectWithTag("MainCamera");
                return o == null ? null : o.GetComponent<Camera>();
            }
        }

        /// <summary>Perspective, 60 degrees vertical field of view, looking along transform.forward.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 f = transform.forward.normalized;
            Vector3 right = Vector3.Cross(Vector3.up, f).normalized;
            if (right == Vector3.zero)
                right = Vector3.right;
            Vector3 up = Vector3.Cross(f, right);
            float tan = (float)Math.Tan(Math.PI / 6);
            float sx = (pos.x / Screen.width * 2 - 1) * tan * Screen.width / Screen.height;
            float sy = (pos.y / Screen.height * 2 - 1) * tan;
            return new Ray(transform.position, f + right * sx + up * sy);
        }
    }

    /// <summary>
    /// A point controller: its feet are half a block below its transform. It never moves down
    /// through a surface, steps up onto one at most a block above its feet, and is stopped by a
    /// surface just above that height.
    /// </summary>
    public class CharacterController : Component
    {
        public bool isGrounded;
        float fall;

        public void Move(Vector3 motion)
        {
            Vector3 feet = transform.position - Vector3.up * 0.5f;
            Vector3 flat = new Vector3(motion.x, 0, motion.z);
            RaycastHit hit;
            if (flat != Vector3.zero && Physics.Raycast(new Ray(feet + Vector3.up * 1.05f, flat), out hit, flat.magnitude))
                flat = Vector3.zero;
            Vector3 next = feet + flat;
            float target = feet.y + motion.y;
            // The controller steps up as much as about a block, where Unity's default step offset
            // is 0.3.
            isGrounded = Physics.Raycast(new Ray(next + Vector3.up * 1.05f, Vector3.down), out hit, 1.05f + Math.Max(0, -motion.y) + 0.001f)
                && hit.point.y >= target - 0.001f;
            next.y = isGrounded ? hit.point.y : target;
            transform.position = next + Vector3.up * 0.5f;
        }

        public bool SimpleMove(Vector3 speed)
        {
            fall = isGrounded ? 0 : fall - 9.81f * Time.deltaTime;
            Move(new Vector3(speed.x, fall, speed.z) * Time.deltaTime);
            return isGrounded;
        }
    }
}
