// A plain stand-in for the Unity engine, written from this project's calls: no rendering, scenes or physics world.
namespace UnityEngine
{
    public static class Mathf
    {
        public const float Rad2Deg = (float)(180 / System.Math.PI);

        public static float Atan2(float y, float x) => (float)System.Math.Atan2(y, x);
        public static float Min(float a, float b) => System.Math.Min(a, b);
        public static float Abs(float f) => System.Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Floor(float f) => (float)System.Math.Floor(f);
        public static int FloorToInt(float f) => (int)System.Math.Floor(f);

        /// <summary>The shorter signed difference from current to target, in degrees: -180 to 180.</summary>
        public static float DeltaAngle(float current, float target)
        {
            float delta = (target - current) % 360;
            if (delta > 180) {
                delta -= 360;
            }
            else if (delta < -180) {
                delta += 360;
            }
            return delta;
        }
    }
}
