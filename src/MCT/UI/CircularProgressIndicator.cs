/*
 * Shows progress as the radial fill of an image and plays a completion effect. Setting Progress
 * updates the fill at once. CompleteThenFade pops the done indicator in and later fades both
 * images out. A later progress strictly between 0 and 1 makes the fill image opaque again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace MCT.UI
{
    public class CircularProgressIndicator : MonoBehaviour
    {
        [Tooltip("The image that will be displayed with a radial fill depending on progress")]
        [SerializeField]
        private Image _progressImage;

        [Tooltip("The done indicator.")]
        [SerializeField]
        private Image _doneIndicator;

        private float _progress;

        public float Progress
        {
            get
            { return _progress; }

            set
            { SetProgress(value); }
        }

        private void Start()
        {
            UpdateFill();
            // The done indicator starts hidden until CompleteThenFade shows it.
            ChangeOpacity(_doneIndicator, 0);
        }

        private void SetProgress(float value)
        {
            if (value == _progress)
                return;

            _progress = value;

            UpdateFill();

            // Values of exactly 0 or 1 leave the opacity as it is, so a faded image stays hidden
            // until a new run reports partial progress.
            if (_progress != 1 && _progress != 0)
                ChangeOpacity(_progressImage, 1);
        }

        private static void ChangeOpacity(Image image, float opacity)
        {
            var color = image.color;
            color.a = opacity;
            image.color = color;
        }

        private void UpdateFill()
        {
            _progressImage.fillAmount = _progress;
        }

        public void CompleteThenFade()
        {
            _doneIndicator.
                DOFade(1, Constants.TransitionDuration.Short).
                OnComplete(() => {
                    // Both fades start after a Medium delay, once the done indicator is fully
                    // shown.
                    _doneIndicator.DOFade(0, Constants.TransitionDuration.Medium).SetDelay(Constants.TransitionDuration.Medium);
                    _progressImage.DOFade(0, Constants.TransitionDuration.Medium).SetDelay(Constants.TransitionDuration.Medium);
                });

            // The punch runs alongside the fade-in, not after it.
            _progressImage.rectTransform.
                DOPunchScale(Vector2.one * 1.2f, Constants.TransitionDuration.Short, 10);
        }
    }
}
