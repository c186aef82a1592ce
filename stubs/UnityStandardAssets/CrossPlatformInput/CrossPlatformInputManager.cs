// Stand-in for Unity Standard Assets' CrossPlatformInputManager: the host sets each axis (the stick).
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static Dictionary<string, float> sAxes = new Dictionary<string, float>();

        public static void SetAxis(string iName, float iValue)
        {
            sAxes[iName] = iValue;
        }

        public static float GetAxisRaw(string iName)
        {
            return sAxes.TryGetValue(iName, out float value) ? value : 0f;
        }
    }
}
