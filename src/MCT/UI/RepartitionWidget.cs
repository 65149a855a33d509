/*
 * Shows a left/right split as two percentages and a marker moved along its parent. The Repartition
 * setter clamps the value, refreshes both texts and tweens the marker. Start applies the
 * serialized value instantly.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace MCT.UI
{
    public class RepartitionWidget : MonoBehaviour
    {
        [Tooltip("The moving element indicating the repartition in the widget")]
        [SerializeField]
        protected RectTransform _movingElement;
        [Tooltip("The text holding the left portion of the repartition")]
        [SerializeField]
        protected Text _leftRepartitionText;
        [Tooltip("The text holding the right portion of the repartition")]
        [SerializeField]
        protected Text _rightRepartitionText;

        [Tooltip("The initial repartition of the widget. Between 0 and 1. 0.5 being the middle.")]
        [SerializeField]
        protected float _repartition;

        public virtual float Repartition
        {
            get { return _repartition; }

            set
            {
                // Out-of-range values are clamped, e.g. 1.3 becomes 1. An unchanged value does
                // nothing.
                var newRepartition = Mathf.Clamp(value, 0, 1);

                if (_repartition == newRepartition)
                {
                    return;
                }

                _repartition = newRepartition;
                UpdateTexts();
                TweenToRepartition();
            }
        }

        protected virtual void Start()
        {
            UpdateTexts();
            // A zero duration snaps the marker to the initial repartition. Start does not pass
            // through the setter's clamp.
            TweenToRepartition(true);
        }

        protected virtual void UpdateTexts()
        {
            var valueRight = Mathf.RoundToInt(_repartition * 100);
            // Left is derived from the rounded right, so the two always sum to 100, e.g. 0.333
            // gives 33% right and 67% left.
            var valueLeft = 100 - valueRight;

            _leftRepartitionText.text = valueLeft + "%";
            _rightRepartitionText.text = valueRight + "%";
        }

        protected virtual void TweenToRepartition(bool instantaneous = false)
        {
            // Min and max x get the same value, keeping the element at one horizontal point while
            // its y anchors stay unchanged.
            _movingElement.DOAnchorMin(new Vector2(_repartition, _movingElement.anchorMin.y), instantaneous ? 0 : Constants.TransitionDuration.Medium);
            _movingElement.DOAnchorMax(new Vector2(_repartition, _movingElement.anchorMax.y), instantaneous ? 0 : Constants.TransitionDuration.Medium);
        }
    }
}
