/*
 * Loops a bar that slides from a side offset back to its anchored position while fading in and
 * shrinking to zero width. The three tweens share one duration, so they stay in step. Disabling
 * the object pauses them and enabling it resumes them.
 */
using UnityEngine;

namespace MCT.UI
{
    using UnityEngine.UI;
    using DG.Tweening;

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Image))]
    public class BarMove : MonoBehaviour
    {
        [SerializeField]
        private bool _left = true;
        [SerializeField]
        private float _width = 15f;
        [SerializeField]
        private float _maxMargin = 100f;

        private RectTransform _rectTransform;
        private Image _image;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _image = GetComponent<Image>();
        }

        private void Start()
        {
            // The bar starts _maxMargin to the left when _left is set and to the right otherwise,
            // e.g. -100 or 100.
            var margin = _left ? -_maxMargin : _maxMargin;

            _rectTransform.anchoredPosition = new Vector2(margin, 0);

            _rectTransform.DOAnchorPos(Vector2.zero, Constants.TransitionDuration.Continuous)
                .SetLoops(-1);

            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, 0);
            _image.DOFade(1, Constants.TransitionDuration.Continuous)
                .SetLoops(-1);

            // The height delta stays 0, and only the width runs from _width to 0, easing in.
            _rectTransform.sizeDelta = new Vector2(_width, 0);
            _rectTransform.DOSizeDelta(new Vector2(0, 0), Constants.TransitionDuration.Continuous)
                .SetEase(Ease.InQuad)
                .SetLoops(-1);
        }

        private void OnDisable()
        {
            _rectTransform.DOPause();
            _image.DOPause();
        }

        private void OnEnable()
        {
            _rectTransform.DOPlay();
            _image.DOPlay();
        }
    }
}
