/*
 * Drives a RepartitionWidget from the live weight reading each frame, setting Repartition to the
 * right-side share of the weight symmetry. When the weight is below a coherence threshold or no
 * symmetry data exists, the split falls back to 50/50 and the moving element turns orange.
 * Otherwise it turns blue while the left-right difference stays within the allowed maximum. A
 * fixed norm band from 0.45 to 0.55 marks the center.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MCT.UI
{
	public class WeightRepartitionWidget : RepartitionWidget
	{
		#region Public Properties

		public bool CorrectDatas
		{
			get => _correctDatas;
			protected set
			{
				if (_correctDatas == value)
					return;

				// The toggle flips the backing field, so it must run only when the value actually
				// differs.
				ToggleCorrectDatas();
			}
		}

		public bool InCenter
		{
			get => _inCenter;
			protected set
			{
				if (_inCenter == value)
					return;

				ToggleInCenter();
			}
		}

		#endregion

		#region Unity Methods

		private void Awake()
		{
			_movingElementImage = _movingElement.GetComponent<Image>();
		}

		protected override void Start()
		{
			base.Start();

			var lX = 0.45f;
			var rX = 0.55f;

			_normArea.anchorMin = _normArea.anchorMin.WithX(lX);
			_normArea.anchorMax = _normArea.anchorMax.WithX(rX);
		}

		protected virtual void Update()
		{
			var weight = LorreNix.PlatformPackage.StaticVR.GetWeight();

			// Below the minimum coherent weight, the split is forced to 50/50 and InCenter keeps
			// its last value.
			if (weight < StateMachine.PatientPositionning.MinCoherentWeight)
			{
				_leftPercentage = .5f;
				_rightPercentage = .5f;

				CorrectDatas = false;
			}
			else
			{
				var data = StatokinesigramManager.GetWeightSymmetryPercentage();
				CorrectDatas = data != null;

				// A null result also falls back to 50/50.
				var (leftPercentage, rightPercentage) = data ?? (.5f, .5f);
				_leftPercentage = leftPercentage;
				_rightPercentage = rightPercentage;

				// For example, 0.48 and 0.52 differ by 0.04, which counts as in center when
				// MaxSymmetryDifference is at least 0.04.
				InCenter = Mathf.Abs(_leftPercentage - _rightPercentage) <= Variables.MaxSymmetryDifference;
			}

			Repartition = _rightPercentage;
		}

		protected virtual void ToggleCorrectDatas()
		{
			_correctDatas = !_correctDatas;

			_movingElementImage.DOKill();
			_movingElementImage.DOColor(_correctDatas ? Constants.AppColor.LightGrey : Constants.AppColor.Orange, Constants.TransitionDuration.Short);
		}

		protected virtual void ToggleInCenter()
		{
			_inCenter = !_inCenter;

			// While the data is incorrect the orange color is kept, but the in-center state is
			// still recorded.
			if (!CorrectDatas)
				return;

			_movingElementImage.DOKill();
			_movingElementImage.DOColor(_inCenter ? Constants.AppColor.Blue : Constants.AppColor.LightGrey, Constants.TransitionDuration.Short);
		}

		#endregion

		#region Exposed

		[Tooltip("The area used to display the norms the weight should be shifting in.")]
		[SerializeField] private RectTransform _normArea;

		protected float _leftPercentage;
		protected float _rightPercentage;
		protected bool _correctDatas = true;
		protected bool _inCenter;
		protected Image _movingElementImage;

		#endregion
	}
}
