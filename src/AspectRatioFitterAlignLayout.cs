/*
 * Splits this object's rect horizontally into a square on the left and a remainder on the right.
 * The square's side is the shorter of the rect's width and height, and the right rect takes the
 * leftover width at full height. Awake anchors and pivots both children at the parent's
 * left-middle, so the positions and sizes written by Relocate are measured from that edge. Start
 * lays the children out once. Update lays them out again whenever the screen resolution changes,
 * both at once and a second time at the end of that frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class AspectRatioFitterAlignLayout : MonoBehaviour
{
    private Vector2 _screenDimensions = Vector2.zero;
    private RectTransform _rectTransform;
    [Tooltip("The left rect that will have a 1:1 aspect ratio in the parent.")]
    [SerializeField] private RectTransform _leftRect;
    [Tooltip("The right rect that will take the remaining horizontal space after the left rect has been positionned.")]
    [SerializeField] private RectTransform _rightRect;

    private void Awake()
    {
        this._rectTransform = this.GetComponent<RectTransform>();

        this._leftRect.anchorMin = new Vector2(0, 0.5f);
        this._leftRect.anchorMax = this._leftRect.anchorMin;
        this._leftRect.pivot = new Vector2(0, 0.5f);

        this._rightRect.anchorMin = new Vector2(0, 0.5f);
        this._rightRect.anchorMax = this._rightRect.anchorMin;
        this._rightRect.pivot = new Vector2(0, 0.5f);
    }

    /// <summary>
    /// Runs the layout again after the frame has rendered, so a parent size that changed later in
    /// the same frame is still picked up.
    /// </summary>
    private IEnumerator RelocateLater()
    {
        yield return new WaitForEndOfFrame();
        this.Relocate();
    }

    private void Start()
    {
        this.Relocate();
    }

    private void Relocate()
    {
        var actualSize = this._rectTransform.rect.size;

        // For example, a 300x100 rect gives minSide 100: the left square is 100x100 at x 0 and the
        // right rect is 200x100 starting at x 100.
        var minSide = Mathf.Min(actualSize.x, actualSize.y);
        this._leftRect.anchoredPosition = Vector2.zero;
        this._leftRect.sizeDelta = Vector2.one * minSide;

        this._rightRect.anchoredPosition = new Vector2(minSide, 0);
        this._rightRect.sizeDelta = new Vector2(actualSize.x - minSide, actualSize.y);
    }

    private void Update()
    {
        if(this.HasChanged())
        {
            this.Relocate();
            this.StartCoroutine(this.RelocateLater());
        }
    }

    private bool HasChanged()
    {
        // The stored size starts at zero, so the first Update reports a change unless the screen
        // itself is 0x0.
        var currentScreenDims = new Vector2(Screen.width, Screen.height);
        if (this._screenDimensions != currentScreenDims)
        {
            this._screenDimensions = currentScreenDims;
            return true;
        }
        return false;
    }

}
