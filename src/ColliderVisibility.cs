/*
 * Decides whether a collider may be visible within a set of planes by choosing a test from the
 * collider's exact runtime type. Box and mesh colliders test the bounds from GetOrientedBounds
 * against the planes. Spheres compare the distance from their center with a radius scaled to world
 * space. Capsules and character controllers become a world-space segment plus radius, which a
 * shared overload checks plane by plane. GetVisibilityFunction finds the test in a static table,
 * and each test returns false at the first plane that rejects the shape.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LoG
{
    // Bounds are ALWAYS in world space!
    public static class ColliderVisibility
    {
        /// <summary>
        /// Signature shared by every table entry: the collider arrives as the base type, and each
        /// entry casts it to the type it is keyed by.
        /// </summary>
        public delegate bool IsVisibleWithinPlanes(Plane[] planes, Collider collider);

        /// <summary>
        /// Keyed by exact type, so the cast inside an entry cannot fail for a collider whose test
        /// came from GetVisibilityFunction; two overloads of IsCapsuleVisibleWithinPlanes serve
        /// capsules and character controllers.
        /// </summary>
        private static readonly Dictionary<Type, IsVisibleWithinPlanes> _visibilityFuncs =
            new Dictionary<Type, IsVisibleWithinPlanes>
            {
                {
                    typeof(BoxCollider),
                    (planes, collider) => IsColliderVisibleWithinPlanes(planes, (BoxCollider) collider)
                },
                {
                    typeof(MeshCollider),
                    (planes, collider) => IsColliderVisibleWithinPlanes(planes, (MeshCollider) collider)
                },
                {
                    typeof(SphereCollider),
                    (planes, collider) => IsSphereVisibleWithinPlanes(planes, (SphereCollider) collider)
                },
                {
                    typeof(CapsuleCollider),
                    (planes, collider) => IsCapsuleVisibleWithinPlanes(planes, (CapsuleCollider) collider)
                },
                {
                    typeof(CharacterController),
                    (planes, collider) => IsCapsuleVisibleWithinPlanes(planes, (CharacterController) collider)
                }
            };

        /// <summary>
        /// GetType gives the runtime type, so a class derived from one of these keys, or any other
        /// collider type, finds no entry and yields null; check the result before invoking it.
        /// </summary>
        public static IsVisibleWithinPlanes GetVisibilityFunction(Collider collider)
            => _visibilityFuncs.GetValueOrDefault(collider.GetType());

        /// <summary>
        ///     Uses the plane intersection test for Bounds on rotated boxes.
        /// </summary>
        public static bool IsColliderVisibleWithinPlanes(Plane[] planes, BoxCollider collider)
        {
            var bounds = collider.GetOrientedBounds();
            // TestPlanesAABB returns false only when the box lies wholly on the negative side of
            // some plane, so any intersection counts as visible.
            return GeometryUtility.TestPlanesAABB(planes, bounds);
        }

        public static bool IsColliderVisibleWithinPlanes(Plane[] planes, MeshCollider collider)
        {
            // Same bounds test as the box overload; the mesh shape itself is never tested against
            // the planes.
            var bounds = collider.GetOrientedBounds();
            return GeometryUtility.TestPlanesAABB(planes, bounds);
        }

        /// <summary>
        ///     Simple test of sphere against all planes. Works fine for scaled spheres.
        /// </summary>
        public static bool IsSphereVisibleWithinPlanes(Plane[] planes, SphereCollider collider)
        {
            collider.UpdateTransformFromAttachedRigidbody();
            var worldScale = collider.transform.lossyScale;
            // The largest axis of the lossy scale keeps the sphere enclosing under uneven scale:
            // radius 0.5 with scale (1, 3, 2) gives a world radius of 1.5.
            var worldRadius = collider.radius * Mathf.Max(worldScale.x, Mathf.Max(worldScale.y, worldScale.z));
            var worldCenter = collider.transform.TransformPoint(collider.center);

            // A sphere is rejected only when its center lies more than the radius behind a plane:
            // with radius 1.5, a distance of -2 returns false, while -1 keeps looping.
            foreach (var p in planes)
                if (p.GetDistanceToPoint(worldCenter) < -worldRadius)
                    return false;
            // No plane rejected the sphere, which includes the case of an empty planes array.
            return true;
        }

        public static bool IsCapsuleVisibleWithinPlanes(Plane[] planes, CapsuleCollider collider)
        {
            collider.UpdateTransformFromAttachedRigidbody();
            // direction selects the axis the height runs along (0 x, 1 y, 2 z); for center (0, 1,
            // 0), height 2 and direction 1, the end points are (0, 0, 0) and (0, 2, 0).
            var halfHeight = collider.height * 0.5f;
            var localStart = collider.center;
            localStart[collider.direction] -= halfHeight;
            var localEnd = collider.center;
            localEnd[collider.direction] += halfHeight;
            var transform = collider.transform;
            // The full transform moves the end points to world space, so rotation and per-axis
            // scale act on the segment, while the radius gets only the largest-axis factor.
            var worldStart = transform.TransformPoint(localStart);
            var worldEnd = transform.TransformPoint(localEnd);
            // The radius is scaled by the largest axis of the lossy scale, as in the sphere test.
            var worldScale = transform.lossyScale;
            var worldRadius = collider.radius * Mathf.Max(worldScale.x, Mathf.Max(worldScale.y, worldScale.z));
            return IsCapsuleVisibleWithinPlanes(planes, worldStart, worldEnd, worldRadius);
        }

        public static bool IsCapsuleVisibleWithinPlanes(Plane[] planes, CharacterController collider)
        {
            // The offset is set on y only, so the segment always runs along the controller's local
            // y axis.
            var halfHeight = new Vector3(0f, collider.height * 0.5f, 0f);
            var localStart = collider.center - halfHeight;
            var localEnd = collider.center + halfHeight;
            var worldStart = collider.transform.TransformPoint(localStart);
            var worldEnd = collider.transform.TransformPoint(localEnd);
            var worldScale = collider.transform.lossyScale;
            var worldRadius = collider.radius * Mathf.Max(worldScale.x, Mathf.Max(worldScale.y, worldScale.z));
            return IsCapsuleVisibleWithinPlanes(planes, worldStart, worldEnd, worldRadius);
        }

        /// <summary>
        /// A plane rejects the capsule only when the product of the end point distances exceeds the
        /// squared radius and the end point with the smaller absolute distance lies more than
        /// radius behind it. With radius 1, distances -3 and -2 give a product of 6, and -2 &lt;
        /// -1, so it returns false. Distances -3 and -0.5 pass the product test, but -0.5 is not
        /// below -1, so the capsule is kept. Distances -1.5 and -0.5 give 0.75, which fails the
        /// product test, so that plane is skipped.
        /// </summary>
        public static bool IsCapsuleVisibleWithinPlanes(Plane[] planes, Vector3 worldStart, Vector3 worldEnd,
            float radius)
        {
            // Squared once so it can be compared directly with the product of the two signed
            // distances for every plane.
            var sqrRadius = radius * radius;

            foreach (var p in planes)
            {
                var startDistance = p.GetDistanceToPoint(worldStart);
                var endDistance = p.GetDistanceToPoint(worldEnd);

                // If both caps are on positive side, do preliminary sphere-cylinder test with the cap closest to
                // the plane.
                if (startDistance * endDistance > sqrRadius)
                    // Early out if the cap closest to the plane is already too far away from the plane.
                    // Case Cylinder-3
                    if (Mathf.Abs(startDistance) < Mathf.Abs(endDistance))
                    {
                        if (startDistance < -radius)
                            return false;
                    }
                    else
                    {
                        if (endDistance < -radius)
                            return false;
                    }
            }

            // No plane rejected the segment; an empty planes array also ends here.
            return true;
        }
    }
}
