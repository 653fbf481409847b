// Stand-in for UnityEngine.AndroidJavaObject: a Java object on an Android device. There is no device here,
// so none can be made: the constructor throws, and so no member is ever reached.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw NoDevice(className);
        }

        internal static Exception NoDevice(string className)
        {
            return new UnityException("No Android device: cannot reach Java class " + className + ".");
        }

        public void Call(string methodName, params object[] args)
        {
            throw NoDevice(methodName);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            throw NoDevice(methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            throw NoDevice(methodName);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            throw NoDevice(fieldName);
        }

        public void Set<FieldType>(string fieldName, FieldType val)
        {
            throw NoDevice(fieldName);
        }

        public void Dispose()
        {
            throw NoDevice(string.Empty);
        }
    }
}
