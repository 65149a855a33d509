namespace MCT.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using DG.Tweening.Core;

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Image))]
    public class ProgressBar : MonoBehaviour
    {
        private RectTransform _bar;
        private Image _image;

        private float _progress;

        public float Progress
        {
            get { return _progress; }
            set
            {
                if (value == _progress)
                    return;

                _progress = value;
                SetProgress_Internal(value);
            }
        }

        private void Awake()
        {
            _bar = GetComponent<RectTransform>();
            _image = GetComponent<Image>();
        }

        private void Start()
        {
            SetProgress_Internal(_progress);
        }

        /// <summary>
        /// Smoothly empty the progress bar to its progress = 0 state.
        /// </summary>
        public void Clear()
        {
            KillExistingTweens();
            TweenTo(0, false);
        }

        /// <summary>
        /// Smoothly change the progress of the progress bar to the given value.
        /// </summary>
        /// <param name="progress">the desired new progress.</param>
        /// <param name="continuous">
        /// If true, the provided progress is considered to be the start of an ongoing task
        /// and the tween time is larger than otherwise.
        /// </param>
        public void TweenTo(float progress, bool continuous = true)
        {
            if (_progress == progress)
                return;

            _progress = progress;

            DOTween.To(() => _bar.anchorMax.x, SetProgress_Internal, _progress, continuous ? Constants.TransitionDuration.Continuous : Constants.TransitionDuration.Medium).SetTarget(_bar);
        }

        /// <summary>
        /// Kills all tweens currently involved with this object.
        /// </summary>
        public void KillExistingTweens()
        {
            _bar.DOKill();
        }

        private void SetProgress_Internal(float value)
        {
            _bar.anchorMax = new Vector2(value, _bar.anchorMax.y);

            var color = _image.color;
            color.a = Mathf.InverseLerp(0.05f, 0.15f, value);
            _image.color = color;
        }
    }

}
