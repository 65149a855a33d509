using UnityEngine;

namespace MCT
{
    /// <summary>
    /// Bridge to give access to QM to everyone.
    /// </summary>
    public class QuitManagerQuitter : MonoBehaviour
    {
        /// <summary>
        /// Ask the QuitManager to quit.
        /// </summary>
        public void Quit()
        {
            QuitManager.Instance.Quit();
        }
    }
}
