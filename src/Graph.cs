/*
 * Keeps one list of 2D points per UI line renderer and draws them as curves in a shared frame.
 * Every change to the points goes through DataChanged. It finds the combined lowest and highest x
 * and y over all non-empty lists and hands those bounds to the two graduation dispensers. It then
 * remaps every point into the 0–1 range and gives each renderer its own list. Adding points with
 * updateDisplay false batches them until RefreshDisplay is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// Use this class to draw curves of data relative to another. Use the methods <see cref="Add(int, Vector2, bool)"/> to add
/// points, <see cref="RefreshDisplay"/> to update the display and <see cref="Clear(int)"/> to clear all the points.
/// </summary>
public class Graph : MonoBehaviour
{
    /// <summary>
    /// Dispenser for the creation of graduations for the vertical axis.
    /// </summary>
    public GraduationDispenser _verticalGraduationDispenser;

    /// <summary>
    /// Dispenser for the creation of graduations for the horizontal axis.
    /// </summary>
    public GraduationDispenser _horizontalGraduationDispenser;

    /// <summary>
    /// Lowest values found in the dataset.
    /// </summary>
    protected Vector2 _min = new Vector2();

    /// <summary>
    /// Highest values found in the dataset.
    /// </summary>
    protected Vector2 _max = new Vector2();

    /// <summary>
    /// The datas displayed.
    /// </summary>
    protected List<List<Vector2>> _datas = new List<List<Vector2>>();

    /// <summary>
    /// Set in the Inspector; its count sets how many point lists Awake creates and bounds every
    /// index passed to Add and Clear.
    /// </summary>
    [SerializeField, Tooltip("The UI line renderer used to draw the points.")]
    protected List<UILineRenderer> _UILineRenderers = null;

    /// <summary>
    /// Assigning replaces every list at once and redraws immediately; the new value should hold one
    /// list per renderer, since drawing indexes it by renderer position.
    /// </summary>
    public List<List<Vector2>> Datas { get => _datas; set { _datas = value; DataChanged(); } }

    protected virtual void Awake()
    {
        _datas = new List<List<Vector2>>();
        // One empty list per renderer keeps the two collections aligned by index, so list i always
        // draws on renderer i.
        for (int i = 0; i < _UILineRenderers.Count; ++i) { _datas.Add(new List<Vector2>()); }
    }

    /// <summary>
    /// Adds a data to the graph and input whether to instantly refresh the display or not.
    /// </summary>
    /// <param name="index">Index of the line renderer to add the data to</param>
    /// <param name="point">Data to add to the graph</param>
    /// <param name="updateDisplay">Flag for updating the displayed points immediately</param>
    public virtual void Add(int index, Vector2 point, bool updateDisplay = true)
    {
        CheckIndexIsCorrect(index);
        _datas[index].Add(point);
        if (updateDisplay) { DataChanged(); }
    }

    /// <summary>
    /// Updates the display of the graph.
    /// </summary>
    public virtual void RefreshDisplay() => DataChanged();

    protected virtual void DataChanged()
    {
        // Counts points across all lists. With none at all, the LINQ Min and Max calls below would
        // throw on empty sequences, so the renderers are only emptied.
        if (_datas.Aggregate(0, (sum, element) => sum + element.Count) == 0)
        {
            ClearLineRendererPoints();
            return;
        }

        (_min, _max) = ComputeDataMinAndMax();

        UpdateGraduations();
        PlacePoints();
    }

    protected virtual (Vector2 min, Vector2 max) ComputeDataMinAndMax()
    {
        // Skips to the first non-empty list; DataChanged has already made sure one exists, so i
        // stays in range.
        int i = 0;
        foreach (var data in _datas)
        {
            if (data.Count > 0) { break; }
            ++i;
        }

        Vector2 min, max;
        (min, max) = ComputeDataMinAndMaxForSet(i);

        // Widens the bounds with each later non-empty list, e.g. x spans [0,5] and [-2,3] give
        // min.x -2 and max.x 5.
        for (int j = i + 1; j < _UILineRenderers.Count; ++j)
        {
            if (_datas[j].Count == 0) { continue; }

            Vector2 potentialMin, potentialMax;
            (potentialMin, potentialMax) = ComputeDataMinAndMaxForSet(j);

            min.x = Mathf.Min(potentialMin.x, min.x);
            max.x = Mathf.Max(potentialMax.x, max.x);
            min.y = Mathf.Min(potentialMin.y, min.y);
            max.y = Mathf.Max(potentialMax.y, max.y);
        }

        return (min, max);
    }

    protected virtual (Vector2 min, Vector2 max) ComputeDataMinAndMaxForSet(int index)
    {
        var dataX = _datas[index].Select(point => point.x);
        var dataY = _datas[index].Select(point => point.y);

        return (new Vector2(dataX.Min(), dataY.Min()), new Vector2(dataX.Max(), dataY.Max()));
    }

    protected virtual void UpdateGraduations()
    {
        _verticalGraduationDispenser.Min = _min.y;
        _verticalGraduationDispenser.Max = _max.y;
        _horizontalGraduationDispenser.Min = _min.x;
        _horizontalGraduationDispenser.Max = _max.x;
    }

    protected virtual void PlacePoints()
    {
        int i = 0;
        foreach (var lineRenderer in _UILineRenderers)
        {
            // With RelativeSize set in OnValidate, these 0–1 coordinates are read relative to the
            // renderer's rect.
            lineRenderer.Points = _datas[i].Select(data => RemapPointToPercentage(data)).ToArray();
            ++i;
        }
    }

    protected virtual Vector2 RemapPointToPercentage(Vector2 point)
    {
        // InverseLerp maps each axis to 0–1: with x bounds 2 and 6, x 5 becomes 0.75; when min
        // equals max it gives 0.
        return new Vector2(Mathf.InverseLerp(_min.x, _max.x, point.x), Mathf.InverseLerp(_min.y, _max.y, point.y));
    }

    public virtual void Clear(int index)
    {
        CheckIndexIsCorrect(index);
        Clear_NoCheck(index);
    }

    public virtual void Clear()
    {
        // Empties the lists and renderers but leaves the graduations at their last bounds.
        for (int i = 0; i < _datas.Count; ++i) { Clear_NoCheck(i); }
    }

    protected virtual void Clear_NoCheck(int index)
    {
        _datas[index].Clear();
        ClearLineRendererPoints_NoCheck(index);
    }

    /// <summary>
    /// Checks against the renderer count, which matches the list count after Awake.
    /// </summary>
    protected virtual void CheckIndexIsCorrect(int index) { if (0 > index || index >= _UILineRenderers.Count) { throw new IndexOutOfRangeException(); } }

    protected virtual void ClearLineRendererPoints() 
    { 
        for (int i = 0; i < _UILineRenderers.Count; ++i)
        {
            ClearLineRendererPoints_NoCheck(i);
        }
    }

    protected virtual void ClearLineRendererPoints(int index) 
    { 
        CheckIndexIsCorrect(index);
        ClearLineRendererPoints_NoCheck(index);    
    }

    protected virtual void ClearLineRendererPoints_NoCheck(int index) => _UILineRenderers[index].Points = new Vector2[0];

    private void OnValidate()
    {
        // Runs in the editor whenever the component changes; null slots in the list are skipped.
        _UILineRenderers.Where(lineRenderer => lineRenderer != null).ForEach(lineRenderer => lineRenderer.RelativeSize = true);
    }
}
