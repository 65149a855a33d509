/*
 * Fills a results table built from scene objects. Rows are the children of _rowContainer tagged
 * TableRow, ordered by sibling index. Cells are a row's children tagged TableCell, indexed by the
 * ResultSection value. Lookups walk the hierarchy on every call, so rows and cells added at
 * runtime are found.
 */
namespace MCT.UI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class ResultTabular : MonoBehaviour
    {
        [SerializeField]
        private Transform _rowContainer;

        #region Public methods

        public void ResetRow(int conditionIndex)
        {
            // Every tagged cell of the row is reset, whatever its section.
            GetRowFor(conditionIndex)
                .ForEach(text => text.text = "0");
        }

        public void SetRow(int conditionIndex, Result result)
        {
            // Weight symmetry in -1..1 becomes a right share in percent, e.g. -0.2 maps to 0.4,
            // giving 40 right and 60 left.
            var repartitionRight = Mathf.RoundToInt(Mathf.InverseLerp(-1, 1, result.WeightSymmetry) * 100);
            var repartitionLeft = 100 - repartitionRight;

            var row = GetRowFor(conditionIndex);

            // Times and velocities show two decimal places.
            row[(int)ResultSection.ReactionTime_Left].text = $"{result.FootResults.Left.ReactionTime:F2}";
            row[(int)ResultSection.ReactionTime_Right].text = $"{result.FootResults.Right.ReactionTime:F2}";
            row[(int)ResultSection.MeanVelocity_Top].text = $"{result.VelocityTop:F2}";
            row[(int)ResultSection.MeanVelocity_Bottom].text = $"{result.VelocityBottom:F2}";
            row[(int)ResultSection.WeightSymmetry_Left].text = $"{repartitionLeft}";
            row[(int)ResultSection.WeightSymmetry_Right].text = $"{repartitionRight}";
        }

        #endregion

        #region Private methods

        private Text GetCellAt(int conditionIndex, ResultSection section)
        {
            return GetRowFor(conditionIndex)[(int)section];
        }

        private List<Text> GetRowFor(int conditionIndex)
        {
            var result = new List<Text>();

            foreach(Transform trans in GetRowTransformFor(conditionIndex))
            {
                if(trans.CompareTag("TableCell"))
                {
                    // A cell without a Text component adds null, which keeps the following cells
                    // at their indices.
                    result.Add(trans.GetComponent<Text>());
                }
            }

            return result;
        }

        private Transform GetRowTransformFor(int conditionIndex)
        {
            // An index past the number of tagged rows throws from the list indexer.
            return GetRowsTransform()[conditionIndex];
        }

        private List<Transform> GetRowsTransform()
        {
            var unsortedResults = GetRowsTransformUnsorted();
            unsortedResults.Sort((a, b) => a.GetSiblingIndex().CompareTo(b.GetSiblingIndex()));

            return unsortedResults;
        }

        private List<Transform> GetRowsTransformUnsorted()
        {
            var result = new List<Transform>();

            foreach(Transform child in _rowContainer)
            {
                if(child.CompareTag("TableRow"))
                {
                    result.Add(child);
                }
            }

            return result;
        }

        #endregion
    }
}
