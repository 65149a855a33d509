/*
 * Pushes measured results and age-range norms into the results screen's table, bar charts and
 * weight-symmetry widgets, with one row or bar per condition. Norms are written once in Start from
 * the current age range in Variables. SetResult and ResetResult then update a single condition's
 * row. After any change to norms or results, charts that are compared visually are given a shared
 * maximum so their bars use one scale.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using LorreNix;

namespace MCT
{
    /// <summary>
    /// Part of the ResultsSetter API exposed as a singleton.
    /// Contains data about the foot's result displays
    /// </summary>
    public class ResultsSetter : Singleton<ResultsSetter>
    {
        [SerializeField]
        private UI.ResultTabular _resultTabular;

        [SerializeField]
        private DualBarChart _reactionTimeLeft;

        [SerializeField]
        private DualBarChart _reactionTimeRight;

        [SerializeField]
        private BarChart _reactionTimeLeftNorm;

        [SerializeField]
        private BarChart _reactionTimeRightNorm;

        [SerializeField]
        private DualBarChart _velocityTop;

        [SerializeField]
        private DualBarChart _velocityBottom;

        [SerializeField]
        private BarChart _velocityTopNorm;

        [SerializeField]
        private BarChart _velocityBottomNorm;

        /// <summary>
        /// Needs at least Variables.ConditionNumber entries, indexed by condition, or SetNorms
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        [SerializeField]
        private List<UI.WeightSymmetryResultWidget> _weightSymmetries = new List<UI.WeightSymmetryResultWidget>();

        public void Start()
        {
            SetNorms();
        }

        public void SetNorms()
        {
            AgeRange currentAgeRange = Variables.Instance.AgeRange;
            for (int i = 0; i < Variables.ConditionNumber; i++)
            {
                _reactionTimeLeftNorm.SetValueAt(i, Variables.GetNorm(currentAgeRange, ResultSection.ReactionTime_Left, i));
                // Right reaction-time norms come from the same array as the left ones, because
                // GetNorms maps ReactionTime_Right to the left table.
                _reactionTimeRightNorm.SetValueAt(i, Variables.GetNorm(currentAgeRange, ResultSection.ReactionTime_Right, i));
                _velocityTopNorm.SetValueAt(i, Variables.GetNorm(currentAgeRange, ResultSection.MeanVelocity_Top, i));
                _velocityBottomNorm.SetValueAt(i, Variables.GetNorm(currentAgeRange, ResultSection.MeanVelocity_Bottom, i));
                _weightSymmetries[i].Norm = Variables.GetWeightSymmetryNormRange(currentAgeRange, i);
            }

            RefreshAllMaximumOverrideVals();
        }

        /// <summary>
        /// Reset a line of results.
        /// </summary>
        /// <param name="conditionIndex">The line to reset</param>
        public void ResetResult(int conditionIndex)
        {
            _resultTabular.ResetRow(conditionIndex);
            // Writes -1 into this condition's slot in each measured chart and sets the symmetry
            // widget to 0. The norm charts keep their values.
            _reactionTimeLeft.SetValueAt(conditionIndex, -1);
            _reactionTimeRight.SetValueAt(conditionIndex, -1);
            _velocityTop.SetValueAt(conditionIndex, -1);
            _velocityBottom.SetValueAt(conditionIndex, -1);
            _weightSymmetries[conditionIndex].Symmetry = 0;
        }

        private void RefreshAllMaximumOverrideVals()
        {
            // Each reaction-time norm chart is grouped with its measured chart, while all four
            // velocity charts share one group, so the top and bottom floors are drawn on a single
            // scale.
            RefreshMaximumOverrideVal(_reactionTimeLeftNorm, _reactionTimeLeft);

            RefreshMaximumOverrideVal(_reactionTimeRightNorm, _reactionTimeRight);

            RefreshMaximumOverrideVal(_velocityTopNorm, _velocityTop, _velocityBottomNorm, _velocityBottom);
        }

        private void RefreshMaximumOverrideVal(params BarChart[] barCharts)
        {
            // Takes the largest maxValue among the given charts and sets it as every chart's
            // maximumOverrideVal; e.g. maxima 18 and 12 give 18 for both.
            float maximum = barCharts.Select(barChart => barChart.maxValue).Max();
            barCharts.ForEach(barChart =>
            {
                barChart.maximumOverrideVal = maximum;
            });
        }

        /// <summary>
        /// Set results of specifics condition and trial.
        /// </summary>
        /// <param name="conditionIndex">The line of the result</param>
        /// <param name="result">The result content</param>
        public void SetResult(int conditionIndex, Result result)
        {
            _resultTabular.SetRow(conditionIndex, result);
            _reactionTimeLeft.SetValueAt(conditionIndex, result.FootResults.Left.ReactionTime);
            _reactionTimeRight.SetValueAt(conditionIndex, result.FootResults.Right.ReactionTime);
            _velocityTop.SetValueAt(conditionIndex, result.VelocityTop);
            _velocityBottom.SetValueAt(conditionIndex, result.VelocityBottom);
            _weightSymmetries[conditionIndex].Symmetry = result.WeightSymmetry;
            // Done after each result because a new value can raise a chart's maximum.
            RefreshAllMaximumOverrideVals();
        }
    }
}
