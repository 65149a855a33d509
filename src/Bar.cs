/*
 * Shows a bar's value as a text label: one method sets the label's string and the other places the
 * label vertically against the fill's height.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bar : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The rect transform of the bar.")]
    private RectTransform _fill;
    [SerializeField]
    [Tooltip("The text displaying the value of the bar")]
    private RectTransform _textValue;

    public void SetText(string text)
    {
        this._textValue.GetComponent<Text>().text = text;
    }

    public void UpdateTextPosition()
    {
        // When the fill is shorter than the label, the label's y is set to plus half its own
        // height; otherwise it is set to minus half.
        if(this._fill.rect.height < this._textValue.rect.height)
        {
            this._textValue.anchoredPosition = new Vector2(this._textValue.anchoredPosition.x, this._textValue.rect.height/2);
        }
        else
        {
            this._textValue.anchoredPosition = new Vector2(this._textValue.anchoredPosition.x, -this._textValue.rect.height/2);
        }
    }
}
