/*
 * Keeps a single quit handler that survives scene loads and routes Escape presses and application
 * quit requests. Without a gp.lock file beside the data folder, a manual quit saves image results
 * through SaveManager and then loads scene 0. With the file present, a manual quit closes the
 * application directly. A quit request made in the last scene of the build is cancelled until
 * images are saved, and the save callback then asks to quit again.
 */
using System.Collections.Generic;
using System.IO;

using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using LorreNix;

namespace MCT
{
    /// <summary>
    /// Manages quitting behaviour
    /// </summary>
    public class QuitManager : MonoBehaviour
    {
        [SerializeField, Tooltip("Game objects to disable when the user wants to quit.")]
        private List<MonoBehaviour> _behavioursToDisableOnQuit = new List<MonoBehaviour>();

        private bool _isGPLockFound;
        private bool _imagesAreSaved;

        public UnityEvent BeforeApplicationQuit;

        private static QuitManager _instance;

        public static QuitManager Instance { get { return _instance; } }

        private void Awake()
        {
            // A later copy hands its list of behaviours to the surviving instance and destroys
            // itself, so the list tracks the most recently loaded scene.
            if (_instance != null)
            {
                _instance._behavioursToDisableOnQuit = _behavioursToDisableOnQuit;
                Destroy(gameObject);
            }
            else
            {
                Application.wantsToQuit += WantsToQuit;
                DontDestroyOnLoad(gameObject);
                _instance = this;
            }
        }

        private void Start()
        {
            _isGPLockFound = File.Exists(Application.dataPath + "/../gp.lock");
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Quit();
            }
        }

        public void Quit()
        {
            if (_isGPLockFound)
            {
                Application.Quit();
            }
            else
            {
                SaveManager.Instance.SaveImageResults(GoToMenu);
            }
        }

        private void GoToMenu()
        {
            DOTween.KillAll(false);
            SceneManager.LoadScene(0);
        }

        private bool IsExerciseScene()
        {
            // The exercise scene is taken to be the last scene in build settings.
            return SceneManager.GetActiveScene().buildIndex == SceneManager.sceneCountInBuildSettings - 1;
        }

        #region Application quit overriding
        /// <summary>
        /// Returning false cancels the quit. The save callback sets _imagesAreSaved before calling
        /// Application.Quit again, so the second pass through this handler returns true and the
        /// application closes.
        /// </summary>
        private bool WantsToQuit()
        {
            if (!IsExerciseScene())
            {
                return true;
            }
            Debug.Log($"{GetType().Name}::WantsToQuit ({_behavioursToDisableOnQuit.Count})");
            _behavioursToDisableOnQuit.ForEach(behaviour =>
            {
                behaviour.enabled = false;
                Debug.Log($"{behaviour.GetType().Name} disabled");
            });

            if (!_imagesAreSaved)
            {
                SaveManager.Instance.SaveImageResults(() =>
                {
                    _imagesAreSaved = true;
                    if (_isGPLockFound)
                    {
                        BeforeApplicationQuit.Invoke();
                    }

                    Application.Quit();
                    Debug.Log("Images are saved.");
                });

                return false;
            }

            return true;
        }
        #endregion

        private void OnDestroy()
        {
            // Removing a handler that was never added is a no-op, so a destroyed duplicate does
            // not detach the surviving instance's handler.
            Application.wantsToQuit -= WantsToQuit;
        }
    }
}
