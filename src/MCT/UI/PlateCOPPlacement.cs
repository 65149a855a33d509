/*
 * Places a marker by collapsing its anchors to one point mapped from a COP in -1..1.
 */
namespace MCT.UI
{
    using UnityEngine;
    using DG.Tweening;

    [RequireComponent(typeof(RectTransform))]
    public class PlateCOPPlacement : MonoBehaviour
    {
        private RectTransform _rectTransform;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        public void Set(Vector2 cop)
        {
            var anchor = GetAnchorFromCOP(cop);

            _rectTransform.anchorMin = anchor;
            _rectTransform.anchorMax = anchor;
        }

        public static Vector2 GetAnchorFromCOP(Vector2 cop)
        {
            // InverseLerp maps -1..1 to 0..1 and clamps, e.g. (-1, 0.5) gives (0, 0.75) and 1.4
            // pins to 1.
            return cop.MapComponents(val => Mathf.InverseLerp(-1, 1, val));
        }

        public Vector2 GetCurrentCOP()
        {
            // Reverses the mapping from anchorMin, so this returns what Set last placed.
            return _rectTransform.anchorMin.MapComponents(val => Mathf.Lerp(-1, 1, val));
        }
    }
}
