/*
 * While Recording is set, traces the smoothed path of a reference COP marker as a line inside an
 * area. Each frame, the marker's COP is Kalman-filtered per axis and mapped to a world point in
 * the area. Once that point is far enough from the previous one, it is appended as a line point
 * and a timed record. Listeners are told through NewSmoothRecordInserted.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MCT.UI
{
    [RequireComponent(typeof(LineRenderer))]
    public class LineRendererDrawer : MonoBehaviour
    {
        [Tooltip("The area where to draw the points.")]
        [SerializeField]
        private RectTransform _area;

        [Tooltip("The reference point that will be copied each frame to do a trace of it.")]
        [SerializeField]
        private PlateCOPPlacement _refPoint;

        [Tooltip("The z used for the line renderer points")]
        [SerializeField]
        private float _z;

        /// <summary>
        /// Kept the same length as the line renderer's positions, so record i matches line point i.
        /// </summary>
        private List<Record<Vector2>> _records = new List<Record<Vector2>>();

        public UnityEvent NewSmoothRecordInserted = new UnityEvent();

        private LineRenderer _lineRenderer;
        private const float _minDist = 5;
        private KalmanFilter _kalmanFilterX;
        private KalmanFilter _kalmanFilterY;
        public bool Recording;

        public ReadOnlyCollection<Record<Vector2>> Records { get { return _records.AsReadOnly(); } }

        private void Awake()
        {
            // One filter per axis, both started at the zero state and the current wall-clock time.
            _kalmanFilterX = new KalmanFilter(Vector4.zero, KalmanFilter.KalmanModel.CONSTANT_VELOCITY, 0.01f, 0.001f, System.DateTime.Now, 0.02f);
            _kalmanFilterY = new KalmanFilter(Vector4.zero, KalmanFilter.KalmanModel.CONSTANT_VELOCITY, 0.01f, 0.001f, System.DateTime.Now, 0.02f);

            _lineRenderer = GetComponent<LineRenderer>();
        }

        private void Update()
        {
            if (!Recording)
                return;

            Vector2 smoothedCOP = GetSmoothPosition(_refPoint.GetCurrentCOP());
            Vector2 anchor = PlateCOPPlacement.GetAnchorFromCOP(smoothedCOP);

            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so indices 0
            // and 2 give the area's min and max.
            Vector3[] areaCorners = new Vector3[4];
            _area.GetWorldCorners(areaCorners);
            Vector2 areaMin = areaCorners[0];
            Vector2 areaMax = areaCorners[2];

            // Example: area corners (100, 50) and (500, 250) with anchor (0.25, 0.5) give (200,
            // 150).
            var smoothedPosWorld = new Vector3(areaMin.x + (areaMax.x - areaMin.x) * anchor.x, areaMin.y + (areaMax.y - areaMin.y) * anchor.y, _z);

            if (ShouldInsert(smoothedPosWorld))
            {
                Insert(smoothedPosWorld, smoothedCOP, Time.timeSinceLevelLoad);
                NewSmoothRecordInserted.Invoke();
            }
        }

        private bool ShouldInsert(Vector3 smoothedPosWorld)
        {
            // Comparing squared distances avoids a square root: a move of 4 units (16 < 25) is
            // skipped, while one of 5 or more is kept.
            return _lineRenderer.positionCount == 0 || (_lineRenderer.GetPosition(_lineRenderer.positionCount - 1) - smoothedPosWorld).sqrMagnitude >= _minDist * _minDist;
        }

        private void Insert(Vector2 currentPos, Vector2 smoothedCOP, float currentTime)
        {
            // The record keeps the smoothed COP and the level time, not the world position that is
            // drawn.
            _records.Add(new Record<Vector2>() { Value = smoothedCOP, Time = currentTime });

            int updatedPosCount = _records.Count;
            _lineRenderer.positionCount = updatedPosCount;
            _lineRenderer.SetPosition(updatedPosCount - 1, currentPos.WithZ(_z));
        }

        private Vector2 GetSmoothPosition(Vector2 currentPos)
        {
            // Kalman smoothing

            System.DateTime now = System.DateTime.Now;
            _kalmanFilterX.Predict(now);
            _kalmanFilterY.Predict(now);

            // The first component of each corrected state is taken as the filtered coordinate.
            float smoothX = _kalmanFilterX.Correct(currentPos.x).x;
            float smoothY = _kalmanFilterY.Correct(currentPos.y).x;

            return new Vector2(smoothX, smoothY);
        }

        public void Clear()
        {
            // The Kalman filters are not reset, so smoothing carries over into the next recording.
            _records.Clear();
            _lineRenderer.positionCount = 0;
        }

        private void RemoveFirst()
        {
            if (_records.Count == 0)
                return;

            _records.RemoveAt(0);
            _lineRenderer.positionCount = _records.Count;
            _lineRenderer.SetPositions(_records.Select(record => record.Value.WithZ(_z)).ToArray());
        }
    }
}
