// Stand-in for the Unity engine (UnityEngine): colliders, rigid bodies, contacts and ray casts. A ray cast is
// a box test against the world-space bounds of the enabled colliders on the asked layers.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public virtual Bounds bounds
        {
            // Colliders with no override are treated as a box at the transform position sized by
            // lossyScale, not, as in Unity, by the collider's own shape.
            get { return new Bounds(transform.position, transform.lossyScale); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                // Rotation is ignored: the scaled size is used as an axis-aligned box, while
                // Unity's bounds enclose the rotated box.
                Vector3 s = Vector3.Scale(transform.lossyScale, size);
                return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Always the collider's transform; Unity gives the attached Rigidbody's transform when
        /// there is one.
        /// </summary>
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collision
    {
        public Collider collider;
        /// <summary>
        /// Only the collider is consulted here; Unity's Collision.transform and gameObject come
        /// from the other object's Rigidbody when it has one.
        /// </summary>
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
    }

    public class ControllerColliderHit
    {
        public Collider collider;
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
    }

    public struct LayerMask
    {
        // The layer names of the project; the host or a test may add more.
        public static List<string> Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value;

        public static int NameToLayer(string layerName)
        {
            // An unknown non-empty name is appended and gets the next index, where Unity returns
            // -1; there is also no 32-layer limit.
            int i = Names.IndexOf(layerName);
            if (i < 0 && !string.IsNullOrEmpty(layerName))
            {
                Names.Add(layerName);
                i = Names.Count - 1;
            }
            return i;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < Names.Count ? Names[layer] : "";
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public static class Physics
    {
        static HashSet<KeyValuePair<Collider, Collider>> s_Contacts = new HashSet<KeyValuePair<Collider, Collider>>();

        // Contacts, once a frame after FixedUpdate: two enabled colliders, one of them with a Rigidbody,
        // touch while their bounds overlap. Both objects get OnCollisionEnter when a contact begins,
        // OnCollisionStay while it lasts and OnCollisionExit when it ends, each with the other collider;
        // OnTriggerEnter/Stay/Exit and the other Collider instead when either is a trigger.
        internal static void Simulate()
        {
            Collider[] all = Object.FindObjectsOfType<Collider>();
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.enabled && b.enabled && a.gameObject != b.gameObject && (a.rigidbody != null || b.rigidbody != null) && a.bounds.Intersects(b.bounds))
                    {
                        now.Add(new KeyValuePair<Collider, Collider>(a, b));
                    }
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in now)
            {
                Contact(pair, s_Contacts.Contains(pair) ? "Stay" : "Enter");
            }
            foreach (KeyValuePair<Collider, Collider> pair in s_Contacts)
            {
                if (!now.Contains(pair) && pair.Key && pair.Value)
                {
                    Contact(pair, "Exit");
                }
            }
            s_Contacts = now;
        }

        static void Contact(KeyValuePair<Collider, Collider> pair, string phase)
        {
            if (pair.Key.isTrigger || pair.Value.isTrigger)
            {
                pair.Key.gameObject.SendMessage("OnTrigger" + phase, pair.Value, SendMessageOptions.DontRequireReceiver);
                pair.Value.gameObject.SendMessage("OnTrigger" + phase, pair.Key, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                pair.Key.gameObject.SendMessage("OnCollision" + phase, new Collision { collider = pair.Value }, SendMessageOptions.DontRequireReceiver);
                pair.Value.gameObject.SendMessage("OnCollision" + phase, new Collision { collider = pair.Key }, SendMessageOptions.DontRequireReceiver);
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                float d;
                if (c.bounds.IntersectRay(ray, out d) && d <= distance && (!found || d < hitInfo.distance))
                {
                    found = true;
                    // The normal is always the reversed ray direction, not the surface normal
                    // Unity reports.
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction };
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }
    }
}
