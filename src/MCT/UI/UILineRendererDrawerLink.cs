/*
 * Mirrors the records of a LineRendererDrawer onto a UILineRenderer each time the drawer reports a
 * new smoothed record, once BindToLineRenderer has subscribed. Each record's components are mapped
 * from -1..1 into 0..1 before they become points.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace MCT.UI
{
	[RequireComponent(typeof(UILineRenderer))]
	public class UILineRendererDrawerLink : MonoBehaviour
	{
		#region Unity Methods

		private void Awake()
		{
			_lineRenderer = GetComponent<UILineRenderer>();
		}

		private void Start()
		{

		}

		#endregion

		#region Public Methods

		public void BindToLineRenderer()
		{
			_lineRendererDrawer.NewSmoothRecordInserted.AddListener(OnNewSmoothRecordInserted);
		}

		public void UnbindToLineRenderer()
		{
			_lineRendererDrawer.NewSmoothRecordInserted.RemoveListener(OnNewSmoothRecordInserted);
		}

		private void OnNewSmoothRecordInserted()
		{
			// Rebuilds the whole point array from all records on every insertion; for example, a
			// component of 0 becomes 0.5.
			_lineRenderer.Points = _lineRendererDrawer.Records
				.Select(record => record.Value.MapComponents(comp => Mathf.Clamp01(Mathf.InverseLerp(-1f, 1f, comp))))
				.ToArray();
		}

		public void Clear()
		{
			_records.Clear();
			_lineRenderer.Points = new Vector2[0];
		}

		#endregion

		#region Exposed

		[SerializeField] private LineRendererDrawer _lineRendererDrawer;

		private UILineRenderer _lineRenderer;
		private List<Record<Vector2>> _records = new List<Record<Vector2>>();

		private const float _minDist = 5f;

		#endregion
	}
}
