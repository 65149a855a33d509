using UnityEngine;

namespace MCT.UI
{
    /// <summary>
    /// Shows a trial's weight symmetry as a left/right repartition, with the band of the norm: a
    /// symmetry between -Norm and +Norm.
    /// </summary>
    public class WeightSymmetryResultWidget : RepartitionWidget
    {
        [Tooltip("The area showing the repartitions that the norm accepts.")]
        [SerializeField]
        private RectTransform _normArea;

        private float _norm;
        private float _symmetry;

        /// <summary>
        /// Symmetry from -1 (all on the left) to 1 (all on the right), 0 being the middle.
        /// </summary>
        public float Symmetry
        {
            get { return _symmetry; }
            set
            {
                _symmetry = value;
                Repartition = Mathf.InverseLerp(-1, 1, value);
            }
        }

        public float Norm
        {
            get { return _norm; }
            set
            {
                _norm = value;
                _normArea.anchorMin = _normArea.anchorMin.WithX(Mathf.InverseLerp(-1, 1, -value));
                _normArea.anchorMax = _normArea.anchorMax.WithX(Mathf.InverseLerp(-1, 1, value));
            }
        }
    }
}
