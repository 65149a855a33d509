/*
 * Bar chart that picks each bar's prefab by comparing its value with the same index of a reference
 * chart, and re-renders whenever that chart reports a change.
 */
using UnityEngine;
using UnityEngine.UI;

public class DualBarChart: BarChart
{
    [Header ( "Dual Bar Chart specific settings" )]
    [SerializeField] private BarChart _referenceChart;
    [SerializeField] private Bar _aboveRefererenceBar;
    [SerializeField] private Bar _belowRefererenceBar;

    private int _barIdx;

    protected void Start ( )
    {
        UpdateRendering ();
        _referenceChart.OnValueChange.AddListener ( ReferenceGraphChanged );
    }

    private void ReferenceGraphChanged ( BarChart _ref )
    {
        UpdateRendering ( );
    }

    protected override void UpdateRendering ( )
    {
        base.UpdateRendering ( );
        _barIdx = 0;
    }

    /// <summary>
    /// The base calls this once per bar it builds, in order, so the counter walks the indices; it
    /// is reset after each render. Ties use the below prefab.
    /// </summary>
    protected override Bar GetBarPrefab ( )
    {
        float refValue = _referenceChart.GetValueAt ( _barIdx );
        float myValue = GetValueAt ( _barIdx );
        ++_barIdx;
        return ( myValue <= refValue ) ? _belowRefererenceBar : _aboveRefererenceBar;
    }
}
