/*
 * Loops an arrow across its container while its graphic fades out, both on 1.5-second cycles that
 * restart together forever. Start computes the two end positions once from the current rect
 * widths, so later resizes are not picked up.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace MCT.UI
{
    public class ArrowIndicator : MonoBehaviour
    {
        [Tooltip("Should the arrow goes from the left of the container to the right of it? " +
            "Or goes in the reverse direction?")]
        [SerializeField]
        private bool _leftToRight = true;

        [Tooltip("The graphic element representing the arrow.")]
        [SerializeField]
        private Graphic _graphic;

        [Tooltip("The arrow element to move into its container.")]
        [SerializeField]
        private RectTransform _arrow;

        [Tooltip("The container holding the arrow.")]
        [SerializeField]
        private RectTransform _container;

        void Start()
        {
            var containerWidth = _container.rect.width;
            var arrowWidth = _arrow.rect.width;

            Vector2 from,
                    to;

            var left = Vector2.zero;
            // The right end is the container width minus the arrow width, e.g. 200 and 20 give x =
            // 180.
            var right = new Vector2(containerWidth - arrowWidth, 0);

            if (_leftToRight)
            {
                from = right;
                to = left;
            }
            else
            {
                from = left;
                to = right;
            }

            // From(to, true) makes the tween start at to and end at from, so _leftToRight true
            // slides the arrow left to right.
            _arrow.DOAnchorPos(from, 1.5f)
            .From(to, true)
            .SetLoops(-1)
            .SetEase(Ease.OutQuad);

            _graphic.DOFade(0, 1.5f)
            .SetLoops(-1)
            .SetEase(Ease.Linear);
        }

        void Update()
        {

        }
    }
}
