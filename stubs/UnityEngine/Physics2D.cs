// Stand-in for the Unity engine: 2D colliders and bodies that keep their values, and point
// queries that find the enabled colliders of active objects containing a point.
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum SimulationMode2D { FixedUpdate, Update, Script }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        [System.NonSerialized] private bool synced;
        [System.NonSerialized] private Vector3 syncedPosition, syncedScale;
        [System.NonSerialized] private Quaternion syncedRotation;

        /// <summary>Physics sees the transform as it was at the last physics step or SyncTransforms.</summary>
        internal void Sync()
        {
            synced = true;
            syncedPosition = transform.position;
            syncedRotation = transform.rotation;
            syncedScale = transform.lossyScale;
        }

        /// <summary>The point in the collider's local space as physics knows it.</summary>
        protected Vector2 ToLocal(Vector2 point)
        {
            if (!synced) Sync();
            var v = Quaternion.Inverse(syncedRotation) * (new Vector3(point.x, point.y, syncedPosition.z) - syncedPosition);
            return new Vector2(syncedScale.x != 0 ? v.x / syncedScale.x : 0, syncedScale.y != 0 ? v.y / syncedScale.y : 0);
        }

        public virtual bool OverlapPoint(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        public override bool OverlapPoint(Vector2 point)
        {
            var local = ToLocal(point);
            return Mathf.Abs(local.x - offset.x) <= size.x / 2f && Mathf.Abs(local.y - offset.y) <= size.y / 2f;
        }
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float gravityScale = 1f;
        public float mass = 1f;
        public bool simulated = true;
        public Vector2 linearVelocity;
        public float angularVelocity;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        public void MovePosition(Vector2 target) => position = target;
        public void WakeUp() { }
    }

    public class Joint2D : Behaviour { }

    public class TargetJoint2D : Joint2D
    {
        public Vector2 anchor;
        public Vector2 target;
        public float maxForce;
        public float frequency;
        public float dampingRatio;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics2D
    {
        public static SimulationMode2D simulationMode { get; set; } = SimulationMode2D.FixedUpdate;

        public static Collider2D[] OverlapPointAll(Vector2 point) =>
            Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None).Where(c => c.enabled && c.OverlapPoint(point)).ToArray();

        /// <summary>With a zero direction: every collider containing the origin.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) =>
            OverlapPointAll(origin).Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();

        public static bool Simulate(float deltaTime) => true;
        /// <summary>Hands the transforms to physics; the engine also does it at each physics step, before Update.</summary>
        public static void SyncTransforms()
        {
            foreach (var c in Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None)) c.Sync();
        }
    }
}
