using UnityEngine;
using UnityEngine.UI;

public class Graduation : MonoBehaviour
{
    /// <summary> The text to display the graduation value </summary>
    [SerializeField, Tooltip ( "The text to display the graduation value" )]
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
