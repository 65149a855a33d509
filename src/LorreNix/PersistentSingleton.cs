using UnityEngine;

namespace LorreNix
{
    /// <summary>
    /// One instance of <typeparamref name="T"/> for the whole run: it survives scene loads, and the copy
    /// that a scene brings again is marked <see cref="DuplicatedSingleton"/> and destroys its GameObject.
    /// <see cref="Instance"/> is a plain field, null while none exists, read from worker threads too.
    /// </summary>
    public class PersistentSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance => _instance;

        protected bool DuplicatedSingleton { get; private set; }

        protected virtual void Awake()
        {
            if (_instance == null || _instance == this)
            {
                _instance = this as T;
                DontDestroyOnLoad(gameObject);
                return;
            }
            DuplicatedSingleton = true;
            Destroy(gameObject);
        }
    }
}
