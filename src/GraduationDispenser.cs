/*
 * Lays out value labels along one axis of its RectTransform between Min and Max. Start and every
 * property setter call Refresh, which asks StepUtilities for the values. Refresh skips the rebuild
 * when nothing affecting the layout changed, and otherwise destroys the old labels and
 * instantiates one prefab per value. Each label is anchored at its value's fraction of the range,
 * on the axis and in the order set by the direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class GraduationDispenser : MonoBehaviour
{
    public enum StepStartingPoint
    {
        Min,
        Max
    }

    public enum Direction
    {
        LeftToRight,
        RightToLeft,
        DownToUp,
        UpToDown
    }

    [SerializeField]
    private Graduation _graduationPrefab;

    [SerializeField]
    private float _min;

    public float Min
    {
        get { return _min; }
        set
        {
            if ( value == _min ) { return; }
            _min = value;
            Refresh ( );
        }
    }

    [SerializeField]
    private float _max;

    public float Max
    {
        get { return _max; }
        set
        {
            if ( value == _max )
            {
                return;
            }
            _max = value;
            Refresh ( );
        }
    }

    [SerializeField]
    private int _maxGraduationCount = 8;
    public int MaxGraduationCount
    {
        get
        {
            return _maxGraduationCount;
        }
        set
        {
            if ( value == _maxGraduationCount ) { return; }
            // Negative counts are stored as 0, but the equality test runs on the raw value before
            // clamping.
            _maxGraduationCount = Mathf.Max ( 0, value );
            Refresh ( );
        }
    }

    [SerializeField]
    private StepStartingPoint _stepStartingPoint;

    public StepStartingPoint StepStartingPointValue
    {
        get { return _stepStartingPoint; }
        set
        {
            _stepStartingPoint = value;
            Refresh ( );
        }
    }

    [SerializeField]
    private Direction _direction;

    public Direction DirectionValue
    {
        get { return _direction; }
        set
        {
            _direction = value;
            Refresh ( );
        }
    }

    [SerializeField]
    private string _format = "F1";

    [SerializeField]
    private string _suffix = "";

    [SerializeField]
    private bool _skipValue;

    [SerializeField]
    private float _valueToSkip;

    private readonly List<Graduation> _graduations = new List<Graduation> ( );

    /// <summary>
    /// Cache key of the last built layout. It is emptied when the range is invalid, so the next
    /// valid range always rebuilds.
    /// </summary>
    private string _lastGraduationsStr = "";

    private void Start ( )
    {
        Refresh ();
    }

    private void Refresh ( )
    {
        // An empty or inverted range has no positions to map values to, so the labels are removed
        // instead.
        if ( Min >= Max )
        {
            ClearGraduations ( );
            _lastGraduationsStr = "";
            return;
        }
        IEnumerable<float> graduations = StepUtilities.GetGraduations ( Min, Max, MaxGraduationCount, _stepStartingPoint == StepStartingPoint.Max );
        // The positions depend on the range and the direction too.
        string graduationsStr = graduations.Aggregate ( Min + ";" + Max + ";" + _direction, ( oldOne, newOne ) => oldOne + ";" + newOne );
        // The key joins range, direction and values, e.g. Min 0, Max 10, LeftToRight with values
        // 0, 5, 10 gives "0;10;LeftToRight;0;5;10". A matching key means identical labels, so the
        // rebuild is skipped.
        if ( graduationsStr == _lastGraduationsStr )
        {
            return;
        }
        _lastGraduationsStr = graduationsStr;
        ClearGraduations ( );
        if ( _skipValue )
        {
            // Filtering happens after the key is built, so skipped values still count toward it.
            // The comparison is exact float equality.
            graduations = graduations.Where( value => value != _valueToSkip );
        }
        foreach ( float graduation in graduations )
        {
            AddGraduation ( graduation );
        }
    }

    private void ClearGraduations ( )
    {
        foreach ( GameObject graduationInstance in _graduations.Select ( graduation => graduation.gameObject ) )
        {
            Destroy ( graduationInstance );
        }
        _graduations.Clear ( );
    }

    private void AddGraduation ( float value )
    {
        Graduation graduationInstance = Instantiate ( _graduationPrefab, transform );
        graduationInstance.SetValue ( FormatValue ( value ) );
        RectTransform rectTransform = graduationInstance.GetComponent<RectTransform> ();
        float x1, x2;
        float y1, y2;
        // Anchors collapse to a line across the other axis at the value's fraction: Min 0, Max 10
        // and value 2.5 give 0.25, or 0.75 when reversed.
        if ( DirectionIsHorizontal ( ) )
        {
            y1 = 0.0f;
            y2 = 1.0f;

            float value01 = Mathf.InverseLerp ( Min, Max, value );
            if ( DirectionIsReversed ( ) )
            {
                value01 = 1.0f - value01;
            }

            x1 = x2 = value01;
        }
        else
        {
            x1 = 0.0f;
            x2 = 1.0f;

            float value01 = Mathf.InverseLerp(Min, Max, value);
            if (DirectionIsReversed())
            {
                value01 = 1.0f - value01;
            }

            y1 = y2 = value01;
        }
        rectTransform.anchorMin = new Vector2 ( x1, y1 );
        rectTransform.anchorMax = new Vector2 ( x2, y2 );
        rectTransform.anchoredPosition = new Vector2 ( 0, 0 );
        // Zero offsets and size make the label's rect match its anchors exactly.
        rectTransform.sizeDelta = new Vector2 ( 0, 0 );

        _graduations.Add ( graduationInstance );
    }

    private string FormatValue ( float value )
    {
        // Builds a composite format like "{0:F1}", so 2.5 with suffix "%" becomes "2.5%" where the
        // current culture uses a dot separator.
        return String.Format ( "{0:" + _format + "}", value ) + _suffix;
    }

    private bool DirectionIsHorizontal ( )
    {
        return _direction == Direction.LeftToRight || _direction == Direction.RightToLeft;
    }

    private bool DirectionIsReversed ( )
    {
        // Right-to-left and top-to-bottom flip the fraction, so Min sits at the right or top edge.
        return _direction == Direction.UpToDown || _direction == Direction.RightToLeft;
    }
}
