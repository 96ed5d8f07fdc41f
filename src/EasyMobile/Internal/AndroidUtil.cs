using Debug = UnityEngine.Debug;
using UnityEngine;

namespace EasyMobile.Internal
{
    internal static class AndroidUtil
    {
#if UNITY_ANDROID
        internal static void CallJavaStaticMethod(string className, string method, params object[] args)
        {
            using (AndroidJavaClass clazz = new AndroidJavaClass(className))
            {
                clazz.CallStatic(method, args);
            }
        }

        internal static T CallJavaStaticMethod<T>(string className, string method, params object[] args)
        {
            using (AndroidJavaClass clazz = new AndroidJavaClass(className))
            {
                return clazz.CallStatic<T>(method, args);
            }
        }
#endif
    }
}
