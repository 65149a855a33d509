/*
 * Centres an icon and its text label side by side inside a button's rect. Awake pins both to the
 * left edge with a left pivot, so their anchored x positions are measured from that edge. Each
 * frame it checks the screen size and the label's preferred width. When either changes, it places
 * both pieces at once and again at the end of the frame, after the layout has updated.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class IconButtonLayout : MonoBehaviour
{
    RectTransform _rectTransform = null;

    [Header("Customization")]
    [Tooltip("The space between the icon and the label in pixels"), SerializeField]
    float _inBetweenSpace = 10f;

    [Tooltip("The icon size in pixels"), SerializeField]
    Vector2 _iconSize = Vector2.one * 48;

    [Tooltip("The icon of the button"), SerializeField]
    Image _image = null;

    [Tooltip("The label of the button"), SerializeField]
    Text _text = null;

    Vector2 _screenDimensions = Vector2.zero;
    float _textWidth = 0;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();

        _image.rectTransform.anchorMin = new Vector2(0f, 0.5f);
        _image.rectTransform.anchorMax = _image.rectTransform.anchorMin;
        _image.rectTransform.sizeDelta = _iconSize;
        _image.rectTransform.pivot = new Vector2(0f, 0.5f);

        _text.rectTransform.anchorMin = new Vector2(0f, 0f);
        _text.rectTransform.anchorMax = new Vector2(0f, 1f);
        _text.rectTransform.pivot = new Vector2(0f, 0.5f);
    }

    void Update()
    {
        if (HasChanged())
        {
            Relocate();
            StartCoroutine(RelocateLater());
        }
    }

    bool HasChanged()
    {
        Vector2 currentScreenDimensions = new Vector2(Screen.width, Screen.height);

        if(_screenDimensions != currentScreenDimensions)
        {
            _screenDimensions = currentScreenDimensions;
            return true;
        }

        // Only one change is reported per frame; a width change that comes with a screen change is
        // caught on the next frame.
        if(_text.preferredWidth != _textWidth)
        {
            _textWidth = _text.preferredWidth;
            return true;
        }

        return false;
    }

    System.Collections.IEnumerator RelocateLater()
    {
        yield return new WaitForEndOfFrame();
        Relocate();
    }

    void Relocate()
    {
        float iconSizeWidth = _image.rectTransform.sizeDelta.x;
        float width = iconSizeWidth + _textWidth;
        // Splits the leftover width evenly: in a 300 px rect with a 48 px icon, 100 px text and a
        // 10 px gap, xPos is 71. The text then starts at 129 and ends at 229, leaving 71 px on the
        // right.
        float xPos = (_rectTransform.rect.width - width - _inBetweenSpace) / 2;
        _image.rectTransform.anchoredPosition = new Vector2(xPos, 0);

        xPos += iconSizeWidth + _inBetweenSpace;
        _text.rectTransform.anchoredPosition = new Vector2(xPos, 0);
        // A height of 0 with the vertical stretch anchors set in Awake makes the label as tall as
        // the button.
        _text.rectTransform.sizeDelta = new Vector2(_textWidth, 0);
    }
}
