/*
 * Recolours the button's Image every frame, in edit mode as well. The base colour is used unless
 * the pointer hovers, and the active colour overrides both. A click flag set by SetClick stays up
 * until a poller reads it with GetClick and clears it with ResetClick, as UI_LeftPanel does.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorreNix.Menu
{
    [ExecuteInEditMode]
    public class UI_Button : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Color color;
        public Color colorHover;
        public Color colorActive;

        /// <summary>
        /// Fetched in Start from the same GameObject, so an Image must be present there.
        /// </summary>
        private Image _buttonImage;

        private bool _isHover;
        private bool _isActive;
        private bool _isClicked;

        // Start is called before the first frame update
        void Start()
        {
            _buttonImage = GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {
            // The base colour is written first and the overrides follow, so active beats hover
            // when both are set.
            _buttonImage.color = color;

            if (_isHover)
            {
                _buttonImage.color = colorHover;
            }
            if (_isActive)
            {
                _buttonImage.color = colorActive;
            }
        }

        public void setActive(bool active)
        {
            _isActive = active;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isHover = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isHover = false;
        }

        /// <summary>
        /// Only raises the flag; nothing here reacts to it until a poller reads it.
        /// </summary>
        public void SetClick()
        {
            _isClicked = true;
        }

        public bool GetClick()
        {
            return _isClicked;
        }

        public void ResetClick()
        {
            _isClicked = false;
        }
    }
}
