// Stand-in for UnityEngine.AndroidJNI: the Java native interface of an Android device; there is none here.

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static int AttachCurrentThread()
        {
            throw AndroidJavaObject.NoDevice("AndroidJNI");
        }
    }
}
