// Stand-in for just enough of Unity's physics: axis-aligned box colliders, triggers, and a
// CharacterController that lands on solid boxes, stops on ceilings and sends OnTriggerEnter.
// Not a physics engine: no rigidbodies, no sideways collisions, rotation of boxes ignored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Intersects(Bounds other)
        {
            return min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y
                && min.z <= other.max.z && max.z >= other.min.z;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    /// <summary>An axis-aligned box: center and size in local units, scaled, not rotated.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position + Vector3.Scale(scale, center), Vector3.Scale(scale, size));
            }
        }
    }

    /// <summary>Feet at its transform, 2 high, 0.5 radius.</summary>
    public class CharacterController : Collider
    {
        /// <summary>
        /// The height and radius are fixed here, with the feet at the transform; in Unity they are
        /// settable, and the capsule is centred on the transform plus its center offset.
        /// </summary>
        public const float Height = 2f;
        public const float Radius = 0.5f;
        public bool isGrounded { get; private set; }
        [NonSerialized] private HashSet<Collider> touching = new HashSet<Collider>();

        public override Bounds bounds
        {
            get { return new Bounds(transform.position + new Vector3(0, Height / 2, 0), new Vector3(2 * Radius, Height, 2 * Radius)); }
        }

        /// <summary>
        /// Only vertical stops are handled: landing on a solid box's top or hitting its underside.
        /// Unity's controller also stops and slides against walls and reports Sides, which this
        /// stub never sets.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            Vector3 end = start + motion;
            CollisionFlags flags = CollisionFlags.None;
            List<Collider> colliders = Engine.Colliders().Where(c => !Owns(c)).ToList();

            foreach (Collider c in colliders.Where(c => !c.isTrigger && !(c is CharacterController)))
            {
                Bounds b = c.bounds;
                if (end.x + Radius < b.min.x || end.x - Radius > b.max.x || end.z + Radius < b.min.z || end.z - Radius > b.max.z)
                    continue;
                if (motion.y <= 0f && start.y >= b.max.y - 1e-3f && end.y < b.max.y)
                {
                    end.y = b.max.y;
                    flags |= CollisionFlags.Below;
                }
                else if (motion.y > 0f && start.y + Height <= b.min.y + 1e-3f && end.y + Height > b.min.y)
                {
                    end.y = b.min.y - Height;
                    flags |= CollisionFlags.Above;
                }
            }
            transform.position = end;
            isGrounded = (flags & CollisionFlags.Below) != 0;

            Bounds mine = bounds;
            HashSet<Collider> now = new HashSet<Collider>(colliders.Where(c => c.isTrigger && c.bounds.Intersects(mine)));
            foreach (Collider trigger in now.Where(t => !touching.Contains(t)).ToList())
            {
                if (trigger.destroyed || !trigger.enabled || !trigger.gameObject.activeInHierarchy)
                    continue;
                Engine.SendToObject(trigger.gameObject, "OnTriggerEnter", this);
                Engine.SendToObject(gameObject, "OnTriggerEnter", trigger);
            }
            touching = now;
            return flags;
        }

        private bool Owns(Collider c)
        {
            for (Transform t = c.transform; !ReferenceEquals(t, null); t = t.parent)
            {
                if (ReferenceEquals(t, transform))
                    return true;
            }
            return false;
        }
    }

    /// <summary>Sent with OnCollisionEnter, which nothing here sends.</summary>
    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public static class LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player" };

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(names, layerName);
        }
    }
}
