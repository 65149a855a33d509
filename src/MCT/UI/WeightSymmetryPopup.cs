/*
 * Fades a popup and its children in and out by tweening the alpha of their CanvasRenderers. Start
 * collects the renderers and hides them, so Show and Hide have effect only after Start has run.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MCT.UI
{
	public class WeightSymmetryPopup : MonoBehaviour
	{
		#region Unity Methods

		private void Start()
		{
			_renderers.Add(GetComponent<CanvasRenderer>());
			_renderers.AddRange(GetComponentsInChildren<CanvasRenderer>());

			_renderers.ForEach(renderer => renderer.SetAlpha(0f));
		}

		#endregion

		#region Public Methods

		public void Show()
		{
			// Each tween starts from the renderer's current alpha and runs linearly over the
			// ShortMedium duration.
			_renderers.ForEach(renderer => DOTween.To(() => renderer.GetAlpha(), alpha => renderer.SetAlpha(alpha), 1f, Constants.TransitionDuration.ShortMedium).SetEase(Ease.Linear));
		}

		public void Hide()
		{
			_renderers.ForEach(renderer => DOTween.To(() => renderer.GetAlpha(), alpha => renderer.SetAlpha(alpha), 0f, Constants.TransitionDuration.ShortMedium).SetEase(Ease.Linear));
		}

		#endregion

		#region Exposed

		private List<CanvasRenderer> _renderers = new List<CanvasRenderer>();

		#endregion
	}
}
