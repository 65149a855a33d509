using UnityEngine;

namespace LorreNix
{
    /// <summary>
    /// One instance of <typeparamref name="T"/> in the scene. <see cref="Instance"/> is null while none
    /// exists; a subclass whose Awake does not call the base one is still found in the scene. A second
    /// instance destroys its GameObject.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<T>();
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null || _instance == this)
            {
                _instance = this as T;
                return;
            }
            Destroy(gameObject);
        }
    }
}
