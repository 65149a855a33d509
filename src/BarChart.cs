using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BarChart : MonoBehaviour
{
    public interface ICondition { bool CheckCondition ( ); };

    public enum Visibility
    {
        Always,
        Never,
        Lower,
        LowerEquals,
        Equals,
        NotEquals,
        Greater,
        GreaterEquals
    }

    /// <summary> The format of the value in the bar value text. </summary>
    [SerializeField, Tooltip ( "The format of the value in the bar value text." )]
    private string _valueFormat = "F2";

    /// <summary> The format of the graduation (y-axis). </summary>
    [SerializeField, Tooltip ( "The format of the graduation (y-axis)." )]
    private string _graduationFormat = "F1";

    [Header ( "Necessary parts" )]
    /// <summary> The left part of the chart containing the y-axis graduations. </summary>
    [SerializeField, Tooltip ( "The left part of the chart containing the y-axis graduations." )]
    private GameObject _leftArea;

    /// <summary> The bottom part of the chart containing the x-axis graduations. </summary>
    [SerializeField, Tooltip ( "The bottom part of the chart containing the x-axis graduations." )]
    private GameObject _bottomArea;

    /// <summary> The center area containing the bars. </summary>
    [SerializeField, Tooltip ( "The center area containing the bars." )]
    private GameObject _centerArea;

    [Header ( "Necessary customizable elements" )]
    /// <summary> The prefab of the graduation (y-axis). </summary>
    [SerializeField, Tooltip ( "The prefab of the graduation (y-axis)." )]
    private Graduation _graduationPrefab;

    /// <summary> The text prefab of the legend (x-axis). </summary>
    [SerializeField, Tooltip ( "The text prefab of the legend (x-axis)." )]
    private Legend _legendPrefab;

    /// <summary> The bar prefab. </summary>
    [SerializeField, Tooltip ( "The bar prefab." )]
    private Bar _barPrefab;

    /// <summary> The line prefab to help visualize the values of the bar along the y-axis. </summary>
    [SerializeField, Tooltip ( "The line prefab to help visualize the values of the bar along the y-axis." )]
    private GameObject _linePrefab;

    /// <summary> Should the entered value for legend list be interpreted as i2 terms? </summary>
    [SerializeField, Tooltip ( "Should the entered value for legend list be interpreted as i2 terms?" )]
    private bool _useI2TermsForLegend;

    [Header ( "Minimum and maximum settings" )]
    [SerializeField, Tooltip ( "Should the maximum be set to a fixed value no matter the data?" )]
    private bool _maximumOverride;

    [SerializeField, Tooltip ( "The value of the maximum override." )]
    private float _maximumOverrideVal;

    [SerializeField, Tooltip ( "Should the minimum be set to a fixed value no matter the data?" )]
    private bool _minimumOverride;

    [SerializeField, Tooltip ( "The value of the minimum override." )]
    private float _minimumOverrideVal;

    [Header ( "Callbacks to react to changes" )]
    [SerializeField] public ValueChangeEvent OnValueChange;
    [Serializable] public class ValueChangeEvent : UnityEvent<BarChart> { };

    [Header ( "How value should be filtered (useful to ignore some of them)" )]
    [SerializeField] private Visibility _acceptIf = Visibility.Always;
    [SerializeField] private float _acceptIf_value = 0.0f;
    private delegate bool Filter ( float value );
    private Filter _filter;

    [Header ( "Value parameters" )]
    /// <summary> Default values for the graph. </summary>
    [SerializeField] [Tooltip ( "Default values for the graph." )]
    private List<float> _values = new List<float> ();
    public List<float> values
    {
        set
        {
            _values = value;
            ValuesChanged ( );
        } 
    }
    /// <summary> The text legend for each bar. </summary>
    [SerializeField] [Tooltip ( "The text legend for each bar." )]
    private List<string> _legend = new List<string> ();

    private List<Graduation> _graduations = new List<Graduation> ();
    private List<Text> _legendElements = new List<Text> ();
    private List<Bar> _bars = new List<Bar> ();
    private List<GameObject> _lines = new List<GameObject> ();

    public bool maximumOverride
    {
        get { return _maximumOverride; }
        set
        {
            if ( value == _maximumOverride ) { return; }
            _maximumOverride = value;
            ValuesChanged ( );
        }
    }

    public float maximumOverrideVal
    {
        get { return _maximumOverrideVal; }
        set
        {
            if ( value == _maximumOverrideVal ) { return; }
            _maximumOverrideVal = value;
            ValuesChanged ( );
        }
    }

    public bool minimumOverride
    {
        get { return _minimumOverride; }
        set
        {
            if ( value == _minimumOverride ) { return; }
            _minimumOverride = value;
            ValuesChanged ( );
        }
    }

    public float minimumOverrideVal
    {
        get { return _minimumOverrideVal; }
        set
        {
            if ( value == _minimumOverrideVal ) { return; }
            _minimumOverrideVal = value;
            ValuesChanged ( );
        }
    }

    public float maxUsed
    {
        get
        {
            if ( _maximumOverride )
            {
                return _maximumOverrideVal;
            }
            return maxValue;
        }
    }

    public float minUsed
    {
        get
        {
            if ( _minimumOverride )
            {
                return _minimumOverrideVal;
            }
            return minValue;
        }
    }

    public float maxValue
    {
        get
        {
            return _values.Where ( value => _filter ( value ) ).Max ( );
        }
    }

    public float minValue
    {
        get
        {
            return _values.Where ( value => _filter ( value ) ).Min ( );
        }
    }

    private StepUtilities.StepInfo _stepInfo;

    private const int _maxStepNb = 8;

    private bool _awaken = false;

    public BarChart ( )
    {
        UpdateFilter ( );
    }

    private void Awake ( )
    {
        _awaken = true;
        UpdateFilter ( );
        ValuesChanged ( );
        LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;

    }

    private void EnsureAwake ( )
    {
        if ( _awaken )
        {
            return;
        }
        Awake ( );
    }

    private void LocalizationManager_OnLocalizeEvent ( )
    {
        ValuesChanged ( );
    }

    private void Start ( )
    {
        ValuesChanged ( );
    }

    private void UpdateFilter ( )
    {
        switch ( _acceptIf )
        {
            case Visibility.Always:
            _filter = Filter_Always;
            break;
            case Visibility.Never:
            _filter = Filter_Never;
            break;
            case Visibility.Lower:
            _filter = Filter_Lower;
            break;
            case Visibility.LowerEquals:
            _filter = Filter_LowerEquals;
            break;
            case Visibility.Equals:
            _filter = Filter_Equals;
            break;
            case Visibility.NotEquals:
            _filter = Filter_NotEquals;
            break;
            case Visibility.Greater:
            _filter = Filter_Greater;
            break;
            case Visibility.GreaterEquals:
            _filter = Filter_GreaterEquals;
            break;
        }
    }

    public void SetValueAt ( int idx, float value )
    {
        _values[ idx ] = value;
        ValuesChanged ( );
    }

    public float GetValueAt ( int idx )
    {
        return _values[ idx ];
    }

    private void ValuesChanged ( )
    {
        EnsureAwake ( );
        UpdateStepInfo ( );
        UpdateRendering ( );
        OnValueChange.Invoke ( this );
    }

    private void UpdateStepInfo ( )
    {
        try
        {
            _stepInfo = StepUtilities.GetSimpleStepInfo ( minUsed, maxUsed, _maxStepNb );
        }
        catch ( InvalidOperationException )
        {
        }
    }

    private void ClearUI ( )
    {
        foreach ( Graduation graduation in _graduations )
        {
            Destroy ( graduation.gameObject );
        }
        foreach ( Text legendElement in _legendElements )
        {
            Destroy ( legendElement.gameObject );
        }
        foreach ( Bar bar in _bars )
        {
            Destroy ( bar.gameObject );
        }
        foreach ( GameObject line in _lines )
        {
            Destroy ( line );
        }

        _graduations.Clear ( );
        _legendElements.Clear ( );
        _bars.Clear ( );
        _lines.Clear ( );
    }
    
    protected virtual void UpdateRendering ( )
    {
        ClearUI ( );
        if ( _values.Count == 0 )
        {
            return;
        }

        float min = 0.0f;
        try
        {
            min = minUsed;
            float max = maxUsed;
        }
        catch ( InvalidOperationException )
        {
            return;
        }
        float step = 0.0f;
        float currentPosBefore = min;
        float currentPosAfter = min + _stepInfo.simpleStep * _stepInfo.stepNumber;

        float percentage = 0.0f;
        int legendCount = _legend.Count ( );
        if ( legendCount == 1 )
        {
            CreateLegendElement ( 0, 1, _legend.First ( ) );
            float percentageBar = Mathf.InverseLerp ( currentPosBefore, currentPosAfter, _values[ 0 ] );
            CreateBar ( percentage, 1, percentageBar, _values[ 0 ] );
        }
        else if ( legendCount > 0 )
        {
            step = 1.0f / legendCount;
            int idx = 0;
            foreach ( string graphName in _legend.Take ( _values.Count ) )
            {
                CreateLegendElement ( percentage, percentage + step, graphName );
                float percentageBar = Mathf.InverseLerp ( currentPosBefore, currentPosAfter, _values[ idx ] );
                CreateBar ( percentage, percentage + step, percentageBar, _values[ idx ] );
                percentage += step;
                ++idx;
            }
        }

        step = 1.0f / _stepInfo.stepNumber;
        float value = minUsed;
        percentage = 0.0f;
        for ( int counter = 0; counter <= _stepInfo.stepNumber; ++counter )
        {
            percentage = Mathf.InverseLerp ( currentPosBefore, currentPosAfter, value );
            CreateGraduation ( value, percentage - step / 2.0f, percentage + step / 2.0f );
            CreateLine ( percentage - step / 2.0f, percentage + step / 2.0f );
            value += _stepInfo.simpleStep;
        }
    }

    private void CreateLegendElement ( float start, float end, string text )
    {
        if ( _legendPrefab == null )
        {
            return;
        }
        Legend element = Instantiate ( _legendPrefab, _bottomArea.transform );
        Text textLocal = element.Text;
        textLocal.text = _useI2TermsForLegend ? ( LocalizationManager.GetTranslation ( text ) ?? text ) : text;
        RectTransform rectTransform = element.GetComponent<RectTransform> ( );
        rectTransform.anchorMin = new Vector2 ( start, 0.0f );
        rectTransform.anchorMax = new Vector2 ( end, 1.0f );
        rectTransform.anchoredPosition = new Vector2 ( 0, 0 );
        rectTransform.sizeDelta = new Vector2 ( 0, 0 );
        _legendElements.Add ( textLocal );
    }

    protected virtual Bar GetBarPrefab ( )
    {
        return _barPrefab;
    }

    private void CreateBar ( float start, float end, float heightPercentage, float value )
    {
        if ( !_filter ( value ) )
        {
            return;
        }

        Bar prefab = GetBarPrefab ();
        if ( prefab == null )
        {
            return;
        }
        GameObject barInstance = Instantiate ( prefab.gameObject, _centerArea.transform );
        Bar bar = barInstance.GetComponent<Bar> ( );
        RectTransform rectTransform = barInstance.GetComponent<RectTransform> ( );
        rectTransform.anchorMin = new Vector2 ( start, 0.0f );
        rectTransform.anchorMax = new Vector2 ( end, heightPercentage );
        rectTransform.anchoredPosition = new Vector2 ( 0, 0 );
        rectTransform.sizeDelta = new Vector2 ( 0, 0 );

        bar.SetText ( String.Format("{0:" + _valueFormat + "}", value ) );
        bar.UpdateTextPosition ( );

        _bars.Add ( bar );
    }

    private void CreateGraduation ( float currentGraduation, float heightBefore, float heightAfter )
    {
        if ( _graduationPrefab == null )
        {
            return;
        }
        GameObject gradElement = Instantiate ( _graduationPrefab.gameObject, _leftArea.transform );
        gradElement.GetComponent<Graduation> ( ).SetValue ( String.Format ( "{0:" + _graduationFormat + "}", currentGraduation ) );
        RectTransform rectTransform = gradElement.GetComponent<RectTransform> ( );
        rectTransform.anchorMin = new Vector2 ( 0.0f, heightBefore );
        rectTransform.anchorMax = new Vector2 ( 1.0f, heightAfter );
        rectTransform.anchoredPosition = new Vector2 ( 0, 0 );
        rectTransform.sizeDelta = new Vector2 ( 0, 0 );

        _graduations.Add ( gradElement.GetComponent<Graduation> ( ) );
    }

    private void CreateLine ( float heightBefore, float heightAfter )
    {
        if ( _linePrefab == null )
        {
            return;
        }
        GameObject lineInstance = Instantiate ( _linePrefab, _centerArea.transform );
        RectTransform rectTransform = lineInstance.GetComponent<RectTransform> ( );
        rectTransform.anchorMin = new Vector2 ( 0.0f, heightBefore );
        rectTransform.anchorMax = new Vector2 ( 1.0f, heightAfter );
        rectTransform.anchoredPosition = new Vector2 ( 0, 0 );
        rectTransform.sizeDelta = new Vector2 ( 0, 0 );

        _lines.Add ( lineInstance );
    }

    /// <summary> Always true filter. Can accept more than expected. </summary>
    /// <param name="_"> Ignored. </param>
    /// <returns> Always return true. </returns>
    private bool Filter_Always ( float _ ) { return true; }
    /// <summary> Always false filter. Can accept less than expected. </summary>
    /// <param name="_"> Ignored. </param>
    /// <returns> Always return false. </returns>
    private bool Filter_Never ( float _ ) { return false; }
    /// <summary> Filter which accepts values equal to _acceptIf_value </summary>
    /// <param name="value"> The value to compare with _acceptIf_value. </param>
    /// <returns> True if value is equal to _acceptIf_value. </returns>
    private bool Filter_Equals ( float value ) { return value == _acceptIf_value; }
    /// <summary> Filter which accepts values different to _acceptIf_value. </summary>
    /// <param name="value"> The value to compare with _acceptIf_value. </param>
    /// <returns> True if value is different to _acceptIf_value. </returns>
    private bool Filter_NotEquals ( float value ) { return value != _acceptIf_value; }
    /// <summary> Filter which accepts values under (&lt;) _acceptIf_value. </summary>
    /// <param name="value"> The value to compare with _acceptIf_value. </param>
    /// <returns> True if value is stricly under _acceptIf_value. </returns>
    private bool Filter_Lower ( float value ) { return value < _acceptIf_value; }
    /// <summary> Filter which accepts values above (&gt;) _acceptIf_value. </summary>
    /// <param name="value"> The value to compare with _acceptIf_value. </param>
    /// <returns> True if value is strictly greater than _acceptIf_value. </returns>
    private bool Filter_Greater ( float value ) { return value > _acceptIf_value; }
    /// <summary> Filter which accepts values under or equal (&lt;=) to _acceptIf_value. </summary>
    /// <param name="value"> The value to compare with _acceptIf_value. </param>
    /// <returns> True if value is under or equal to _acceptIf_value. </returns>
    private bool Filter_LowerEquals ( float value ) { return value <= _acceptIf_value; }
    /// <summary> Filter which accepts values above or equal (&gt;=) to _acceptIf_value. </summary>
    /// <param name="value"> The value to compare with _acceptIf_value. </param>
    /// <returns> True if value is greater or equal to _acceptIf_value. </returns>
    private bool Filter_GreaterEquals ( float value ) { return value >= _acceptIf_value; }
}
