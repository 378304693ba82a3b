// A stand-in for the Unity engine: 2D circle colliders, bodies, layers and the physics queries.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public abstract class Collider2D : Behaviour {
        public abstract Bounds bounds { get; }
    }

    public class CircleCollider2D : Collider2D {
        public float radius = 0.5f;

        public override Bounds bounds { get { return new Bounds(transform.position, Vector3.one * radius * 2); } }
    }

    public class Rigidbody2D : Component {
        public Vector2 position { get { return transform.position; } }

        /// <summary>
        /// Moves the body at once, where Unity applies MovePosition during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) { transform.position = position; }
    }

    public struct RaycastHit2D {
        public float distance;
    }

    // Layers are named by their number
    public struct LayerMask {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static string LayerToName(int layer) { return layer.ToString(); }
        /// <summary>
        /// A name that is not a number throws here, where Unity skips names that no layer has.
        /// </summary>
        public static int GetMask(params string[] layerNames) { return layerNames.Sum(name => 1 << int.Parse(name)); }
    }

    public static class Physics2D {
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask) {
            return OverlapCircleNonAlloc(point, 0, results, layerMask);
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask) {
            // Radii are not scaled by the transform, unlike Unity.
            return Fill(Colliders(layerMask).Where(c => Vector2.Distance(point, c.transform.position) <= radius + c.radius), results);
        }

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask) {
            var distances = Colliders(layerMask).Select(c => HitDistance(start, end, c)).Where(d => d >= 0).OrderBy(d => d);
            return Fill(distances.Select(d => new RaycastHit2D { distance = d }), results);
        }

        private static IEnumerable<CircleCollider2D> Colliders(int layerMask) {
            return Object.FindObjectsOfType<CircleCollider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);
        }

        private static int Fill<T>(IEnumerable<T> found, T[] results) {
            int count = 0;
            foreach (var item in found.Take(results.Length)) results[count++] = item;
            return count;
        }

        // How far from start the segment meets the circle, 0 when it starts inside, -1 when it misses
        private static float HitDistance(Vector2 start, Vector2 end, CircleCollider2D circle) {
            float length = Vector2.Distance(start, end);
            Vector2 direction = (end - start) / length, fromCenter = start - (Vector2)circle.transform.position;
            float along = fromCenter.x * direction.x + fromCenter.y * direction.y;
            float outside = fromCenter.x * fromCenter.x + fromCenter.y * fromCenter.y - circle.radius * circle.radius;
            if (outside <= 0) return 0;
            float discriminant = along * along - outside;
            if (discriminant < 0) return -1;
            float distance = -along - (float)System.Math.Sqrt(discriminant);
            return distance >= 0 && distance <= length ? distance : -1;
        }
    }
}
