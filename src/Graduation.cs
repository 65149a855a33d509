using UnityEngine;
using UnityEngine.UI;

using C = UnityEngine.SerializeField;

public class Graduation : MonoBehaviour
{
    /// <summary> The text to display the graduation value </summary>
    [C, Tooltip ( "The text to display the graduation value" )]
    private Text _text;

    public void ToggleValue ( bool on )
    {
        _text.gameObject.SetActive ( on );
    }

    public void SetValue ( string value )
    {
        _text.text = value;
    }

}
