/*
 * Shows one of three status indicators over a colored background and animates the switch between
 * them with DOTween. Setting Status calls ChangeStatusTo, which first completes any running
 * tweens. It then shrinks the old indicator and grows the new one after the shrink delay, while
 * the background color fades over the whole transition. Awake only sets the starting look from the
 * serialized status, without animation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MCT.UI
{
	public class StatusChanger : MonoBehaviour
	{
		#region Public Enums

		public enum StatusTypes
		{
			Waiting,
			Loading,
			Done,
		}

		#endregion

		#region Public Properties

		public StatusTypes Status
		{
			get => _status;
			set
			{
				// Setting the current value again does nothing, so no tweens are restarted.
				if (_status == value)
					return;

				ChangeStatusTo(value);
			}
		}

		#endregion

		#region Private Methods

		private void ChangeStatusTo(StatusTypes status)
		{
			// DOKill(true) completes running tweens instead of dropping them, so each element
			// reaches its end scale and active state before new tweens start from it.
			_waiting.DOKill(true);
			_loading.DOKill(true);
			_done.DOKill(true);
			_background.DOKill(true);

			// Switches on the old status, still held in _status, to hide its indicator.
			switch (_status)
			{
				case StatusTypes.Waiting:
					DisappearWaiting();
					break;
				case StatusTypes.Loading:
					DisappearLoading();
					break;
				case StatusTypes.Done:
					DisappearDone();
					break;
				default: throw new LogicException($"Trying to make disappear {_status}.");
			}

			// Only Loading and Done have an appear branch; any other target throws before _status
			// is updated.
			switch (status)
			{
				case StatusTypes.Loading:
					ChangeBackgroundColor(_loadingColor);
					AppearLoading();
					break;
				case StatusTypes.Done:
					ChangeBackgroundColor(_doneColor);
					AppearDone();
					break;
				default: throw new LogicException($"Trying to make appear {status}.");

			}

			// Stored last, so the hiding switch above reads the previous status.
			_status = status;
		}

		private void Awake()
		{
			// Only the indicator that matches the starting status is left active.
			_waiting.gameObject.SetActive(_status == StatusTypes.Waiting);
			_loading.gameObject.SetActive(_status == StatusTypes.Loading);
			_done.gameObject.SetActive(_status == StatusTypes.Done);

			_background.color = _status == StatusTypes.Loading ? _loadingColor : _status == StatusTypes.Done ? _doneColor : _waitingColor;
		}

		#endregion

		#region Public Methods

		public void ChangeBackgroundColor(Color color)
		{
			// Fades over _totalTime so the color change spans both the shrink and the grow phases.
			_background.DOColor(color, _totalTime)
				.SetEase(Ease.Linear);
		}

		public void DisappearWaiting()
		{
			_waiting.DOScale(0f, _disappearDuration)
				.SetEase(Ease.InQuad)
				.OnComplete(() => _waiting.gameObject.SetActive(false));
		}

		public void AppearLoading()
		{
			_loading.gameObject.SetActive(true);
			_loading.localScale = Vector3.zero;

			// Delayed by _disappearDuration so it grows only after the old indicator has shrunk.
			_loading.DOScale(1f, _appearDuration)
				.SetDelay(_disappearDuration)
				.SetEase(Ease.OutQuad);
			// Spins the first child one full turn every 2 seconds and loops until DisappearLoading
			// kills it on completion.
			_loading.GetChild(0).DOLocalRotate(new Vector3(0, 0, -360f), 2f, RotateMode.LocalAxisAdd)
				.SetEase(Ease.Linear)
				.SetLoops(-1);
		}

		public void DisappearLoading()
		{
			_loading.DOScale(0f, _disappearDuration)
				.SetEase(Ease.Linear)
				.OnComplete(() =>
				{
					_loading.GetChild(0).DOKill(true);
					_loading.gameObject.SetActive(false);
				});
		}

		public void AppearDone()
		{
			_done.gameObject.SetActive(true);
			_done.localScale = Vector3.zero;

			_done.DOScale(1f, _appearDuration)
				.SetDelay(_disappearDuration)
				.SetEase(Ease.OutQuad);
		}

		public void DisappearDone()
		{
			// Reset to full scale so the shrink always starts from 1.
			_done.localScale = Vector3.one;

			_done.DOScale(0f, _disappearDuration)
				.SetEase(Ease.InQuad)
				.OnComplete(() => _done.gameObject.SetActive(false));
		}

		#endregion

		#region Exposed

		[Tooltip("The background of the widget.")]
		[SerializeField] private Image _background;

		[Header("Status aspects")]
		[Tooltip("The waiting status indicator.")]
		[SerializeField] private RectTransform _waiting;
		[Tooltip("The loading status indicator.")]
		[SerializeField] private RectTransform _loading;
		[Tooltip("The done status indicator.")]
		[SerializeField] private RectTransform _done;
		[Tooltip("The base status.")]
		[SerializeField] private StatusTypes _status;

		[Header("Colors")]
		[Tooltip("The color of the background when the state is waiting.")]
		[SerializeField] private Color _waitingColor;
		[Tooltip("The color of the background when the state is loading.")]
		[SerializeField] private Color _loadingColor;
		[Tooltip("The color of the background when the state is done.")]
		[SerializeField] private Color _doneColor;

		private const float _disappearDuration = Constants.TransitionDuration.Short;
		private const float _appearDuration = Constants.TransitionDuration.Medium;
		/// <summary>
		/// Short plus Medium transition time, the length of a full status change.
		/// </summary>
		private const float _totalTime = _disappearDuration + _appearDuration;

		#endregion
	}
}
