/*
 * Static helpers for headings, angle damping and clamping, rotation about a pivot, circle overlap
 * on the XZ plane and snapping directions to axes.
 */
using UnityEngine;

namespace LoG
{
    public static class MathUtility
    {
        public static float MakeAngleSymmetrical(float angleInDegrees)
        {
            // The C# remainder keeps the input's sign, so a non-negative input ends in (-180,
            // 180]: 270 becomes -90 and 540 becomes 180.
            angleInDegrees = angleInDegrees % 360;
            if (angleInDegrees > 180)
            {
                angleInDegrees = angleInDegrees - 360;
            }
            return angleInDegrees;
        }

        // returns a normalized value that lerps between the min and max value based on the x and z position of the target vector
        public static float GetNormalizedHeading(float x, float z, float min = -1, float max = 1)
        {
            // Atan2(x, z) measures from +z toward +x, so x = 1, z = 0 gives 90 degrees, mapped to
            // 0.75 and lerped to 0.5 with the default range.
            float heading = MakeAngleSymmetrical(Mathf.Atan2(x, z) * Mathf.Rad2Deg);

            float normalizedHeading = (heading/180 * .5f) + .5f;
            return Mathf.Lerp(min, max, normalizedHeading);
        }

        public static Vector3 SmoothDampAngle(Vector3 current, Vector3 target, ref Vector3 velocity, float time)
        {
            // Each axis is damped on its own, and the updated velocity is written back so the next
            // call continues smoothly.
            float xVel = velocity.x;
            current.x = Mathf.SmoothDampAngle(current.x, target.x, ref xVel, time);
            velocity.x = xVel;

            float yVel = velocity.y;
            current.y = Mathf.SmoothDampAngle(current.y, target.y, ref yVel, time);
            velocity.y = yVel;

            float zVel = velocity.z;
            current.z = Mathf.SmoothDampAngle(current.z, target.z, ref zVel, time);
            velocity.z = zVel;

            return current;
        }

        public static float ClampAngle(float angle, float from, float to)
        {
            // accepts e.g. -80, 80
            if (angle < 0f) angle = 360 + angle;
            // Angles above 180 are on the negative side: -100 with from -80 becomes 260 and
            // returns 280, the 0..360 form of -80; 100 with to 80 returns 80.
            if (angle > 180f) return Mathf.Max(angle, 360 + from);
            return Mathf.Min(angle, to);
        }

        public static int SignInt(int value)
        {//Returns 1 for 0
            if(value < 0)
                return -1;
            return 1;
        }

        public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
        {
            return RotatePointAroundPivot(point, pivot, Quaternion.Euler(angles));
        }

        public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Quaternion rotation)
        {
            return rotation * (point - pivot) + pivot;
        }

        public static bool CircleCircleCollision(Vector3 pos1, float radius1, Vector3 pos2, float radius2)
        {
            // Ignores y; comparing squared distance to the squared sum of the radii avoids a
            // square root, and touching circles count as colliding.
            float combinedRadius = radius1 + radius2;
            float xDif = pos1.x - pos2.x;
            float zDif = pos1.z - pos2.z;
            if (xDif * xDif + zDif * zDif <= combinedRadius * combinedRadius)
                return true;
            return false;
        }

        public static Vector3 ClampDirection(Vector3 direction)
        {
            Vector3 dirNorm = direction.normalized;
            float signX = Mathf.Sign(dirNorm.x);
            float signZ = Mathf.Sign(dirNorm.z);
            float valX = dirNorm.x * signX;
            float valZ = dirNorm.z * signZ;
            // Returns a diagonal only when both magnitudes match within Epsilon, otherwise the
            // dominant axis: (0.3, 0, -0.9) gives (0, 0, -1). Mathf.Sign(0) is 1, so a zero vector
            // gives (1, 0, 1).
            if (Mathf.Abs(valX - valZ) < Mathf.Epsilon)
                return new Vector3(signX, 0, signZ);
            else if (valX < valZ)
                return new Vector3(0, 0, signZ);
            else
                return new Vector3(signX, 0, 0);
        }
    }
}
