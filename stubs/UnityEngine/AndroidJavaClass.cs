// Stand-in for UnityEngine.AndroidJavaClass: a Java class on an Android device; there is none here, so making one throws.

namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
