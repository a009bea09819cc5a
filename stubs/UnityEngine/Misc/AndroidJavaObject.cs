// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass: there is no Java VM off Android, so
// making one throws, as Unity does on other platforms.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw NoJava(); }

        protected AndroidJavaObject() { throw NoJava(); }

        internal static Exception NoJava() { return new UnityException("AndroidJavaObject is only available on Android"); }

        public T Call<T>(string methodName, params object[] args) { throw NoJava(); }
        public T CallStatic<T>(string methodName, params object[] args) { throw NoJava(); }
        public T GetStatic<T>(string fieldName) { throw NoJava(); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
