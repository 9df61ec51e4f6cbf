// Stand-in for UnityEngine.AndroidJNI: the JNI local reference frames, which the device stand-in does not need.
using System;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static int PushLocalFrame(int capacity) { return 0; }
        public static IntPtr PopLocalFrame(IntPtr ptr) { return IntPtr.Zero; }
    }
}
