/*
 * Displays a value in -1..1 as a left/right split with two percentage labels and a stretched area.
 * A tolerance band around the center changes color when the value falls inside it. The Value and
 * CenterMaxDiff setters redraw through UpdateArea and UpdateCenterIndicator.
 * CenterIndicatorVisible fades the band and toggles the bar moves. While playing and visible, the
 * band's anchors tween; otherwise they are set at once.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MCT.UI
{
	public class SymmetryIndicator : MonoBehaviour
	{
		#region Public Properties

		public float Value
		{
			get => _value;
			set
			{
				// An unchanged value skips the redraw.
				if (_value == value)
					return;

				_value = value;
				UpdateArea();
				UpdateCenterIndicator();
			}
		}

		public float CenterMaxDiff
		{
			get => _centerMaxDiff;
			set
			{
				if (_centerMaxDiff == value)
					return;

				_centerMaxDiff = value;
				UpdateCenterIndicator();
			}
		}

		public bool CenterIndicatorVisible
		{
			get => _centerIndicatorVisible;
			set
			{
				if (_centerIndicatorVisible == value)
					return;

				if (value)
					ShowCenterIndicator();
				else
					HideCenterIndicator();
			}
		}

		#endregion

		#region Unity Methods

		private void Awake()
		{
			_centerIndicatorImage = _centerIndicator.GetComponent<Image>();
		}

		private void UpdateDisplay()
		{
			UpdateArea();
			UpdateCenterIndicator();
		}

		#endregion

		#region Private Methods

		public void ShowCenterIndicator()
		{
			_centerIndicatorVisible = true;

			// Completes any running tween on the band before the new fade starts.
			_centerIndicator.DOKill(true);
			_centerIndicator.GetComponent<Image>().DOFade(1f, Constants.TransitionDuration.Short);
			_barMoves.ForEach(barMove => barMove.gameObject.SetActive(true));
		}

		public void HideCenterIndicator()
		{
			_centerIndicatorVisible = false;

			_centerIndicator.DOKill(true);
			_centerIndicator.GetComponent<Image>().DOFade(0f, Constants.TransitionDuration.Short);
			_barMoves.ForEach(barMove => barMove.gameObject.SetActive(false));
		}

		private void UpdateCenterIndicator()
		{
			// Both sides use 0.5 + CenterMaxDiff/2. A diff of 0.1 gives 0.55 for each side, which
			// maps to anchors 0.45 and 0.55, a band 0.1 wide around the middle.
			var (centerLeftAnchor, centerRightAnchor) = GetLeftAndRightAnchorsX(
				_centerMaxDiff / 2f + 0.5f,
				_centerMaxDiff / 2f + 0.5f);

			// In edit mode or while hidden, the anchors are set directly, with no tween and no
			// color change.
			if (!Application.isPlaying || !_centerIndicatorVisible)
			{
				_centerIndicator.anchorMin = new Vector2(centerLeftAnchor, 0f);
				_centerIndicator.anchorMax = new Vector2(centerRightAnchor, 1f);
			}
			else
			{
				if (_centerIndicatorVisible)
				{
					_centerIndicator.DOAnchorMin(new Vector2(centerLeftAnchor, 0f), Constants.TransitionDuration.Medium);
					_centerIndicator.DOAnchorMax(new Vector2(centerRightAnchor, 1f), Constants.TransitionDuration.Medium);

					// _wasIn makes the color change only when the value crosses the band edge, not
					// on every update.
					if (Mathf.Abs(_value) <= _centerMaxDiff)
					{
						if (!_wasIn)
						{
							_centerIndicator.GetComponent<Image>().DOColor(_inCenterColor, Constants.TransitionDuration.Short);
							// The bar moves take the color at once while the band tweens to it.
							_barMoves.Select(barMove => barMove.GetComponent<Image>())
								.ForEach(img => img.color = _inCenterColor);

							_wasIn = true;
						}
					}
					else if (_wasIn)
					{
						_centerIndicator.GetComponent<Image>().DOColor(_baseCenterColor, Constants.TransitionDuration.Short);
						_barMoves.Select(barMove => barMove.GetComponent<Image>())
							.ForEach(img => img.color = _baseCenterColor);

						_wasIn = false;
					}
				}
			}
		}

		private void UpdateArea()
		{
			var (leftValue, rightValue) = GetLeftAndRightValues();

			// Shares are rounded to whole percents, so Value 0.2 shows 40% left and 60% right.
			_leftText.text = $"{Mathf.RoundToInt(leftValue * 100f)}%";
			_rightText.text = $"{Mathf.RoundToInt(rightValue * 100f)}%";

			var (leftAnchor, rightAnchor) = GetLeftAndRightAnchorsX(leftValue, rightValue);

			_area.anchorMin = new Vector2(leftAnchor, 0f);
			_area.anchorMax = new Vector2(rightAnchor, 1f);
		}

		private (float left, float right) GetLeftAndRightValues()
		{
			// Maps -1..1 to 0..1 as the right share; InverseLerp clamps, so values outside the
			// range give 0 or 1.
			var right = Mathf.InverseLerp(-1f, 1f, _value);
			return (1f - right, right);
		}

		private (float left, float right) GetLeftAndRightAnchorsX(float leftValue, float rightValue)
		{
			// Only the dominant side pushes its anchor past the middle: a share of 0.5 or less
			// stays at 0.5, and a share of 1 reaches the edge. Left 0.4 and right 0.6 give anchors
			// 0.5 and 0.6.
			var left = (1f - Mathf.InverseLerp(.5f, 1f, leftValue)) * .5f;
			var right = Mathf.InverseLerp(.5f, 1f, rightValue) * .5f + .5f;
			return (left, right);
		}

		#endregion

		#region Exposed

		[Tooltip("Current value between -1 and 1")]
		[Range(-1, 1)]
		[SerializeField] private float _value;

		[Tooltip("Center max difference between 0 and 1")]
		[Range(0, 1f)]
		[SerializeField] private float _centerMaxDiff = 0.1f;

		[Tooltip("The left text indicating the left weight percentage.")]
		[SerializeField] private Text _leftText;
		[Tooltip("The left text indicating the right weight percentage.")]
		[SerializeField] private Text _rightText;
		[Tooltip("The area used to indicate the weight repartition.")]
		[SerializeField] private RectTransform _area;
		[Tooltip("The center indicator area.")]
		[SerializeField] private RectTransform _centerIndicator;
		[Tooltip("The bar moves indicating to go to center.")]
		[SerializeField] private List<BarMove> _barMoves = new List<BarMove>();

		[Tooltip("The color of the center indicator when the weight repartition is in.")]
		[SerializeField] private Color _inCenterColor;
		[Tooltip("The color of the center indicator when the weight repartition is out.")]
		[SerializeField] private Color _baseCenterColor;

		private Image _centerIndicatorImage;

		/// <summary>
		/// Whether the value was inside the band at the last visible update; it starts false.
		/// </summary>
		private bool _wasIn;
		private bool _centerIndicatorVisible;

		#endregion
	}
}
