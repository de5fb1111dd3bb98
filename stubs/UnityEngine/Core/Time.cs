// Part of the Unity engine stand-in: Time, advanced by PlayerLoop.RunFrame.
namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        internal static float delta;
        internal static int frame;

        public static float time
        {
            get { return (float)now; }
        }

        public static float deltaTime
        {
            get { return delta; }
        }
    }
}
