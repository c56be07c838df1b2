// Stand-in for the Unity engine: AndroidJavaObject and AndroidJavaClass (no Java here: every read gives the default).
namespace UnityEngine
{
    public partial class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        internal string ClassName { get; private set; }

        public T GetStatic<T>(string fieldName)
        {
            return default(T);
        }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
