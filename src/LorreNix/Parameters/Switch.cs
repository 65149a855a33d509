using UnityEngine;

namespace LorreNix.Parameters
{
    /// <summary>
    /// An on/off switch of a settings panel.
    /// </summary>
    public class Switch : MonoBehaviour
    {
        [SerializeField] private bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            set { _isOn = value; }
        }
    }
}
