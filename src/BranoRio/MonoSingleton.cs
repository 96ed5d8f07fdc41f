using UnityEngine;

namespace BranoRio
{
    /// <summary>
    /// One instance per type. The first instance to wake becomes Instance and runs Init; the
    /// instance is cleared again when it is destroyed.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T _instance;

        public static T Instance
        {
            get { return _instance; }
        }

        public static bool HasInstance
        {
            get { return _instance != null; }
        }

        public static T CreateInstance(bool dontDestroyOnLoad)
        {
            var gameObject = new GameObject(typeof(T).Name);
            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
            return gameObject.AddComponent<T>();
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = (T)this;
                Init();
            }
        }

        protected virtual void Init()
        {
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
