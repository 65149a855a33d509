/*
 * Exposes the legend's label, set in the Inspector, so other code can change its text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manager of the square of the legend and its label.
/// </summary>
public class Legend : MonoBehaviour
{
    [Tooltip("The label containing the legend text."), SerializeField]
    private Text _text = null;

    public Text Text => _text;
}
