/*
 * Lets the user drag a UI element with the pointer. A press on this component starts the drag,
 * each frame moves the target so the grab point stays under the mouse, and releasing the pointer
 * stops it. The target is the configured RectTransform or, if none is set, this object's own.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class Draggable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary> If true, the user cannot drag a part of the dragged object out of the screen. </summary>
    [SerializeField, Tooltip ( "If true, the user cannot drag a part of the dragged object out of the screen." )]
    private bool _preventGoingOutScreen = true;

    /// <summary> The dragged object rectTransform to move. null means self. </summary>
    [SerializeField, Tooltip ( "The dragged object rectTransform to move. null means self." )]
    private RectTransform _draggedObject;

    private bool _dragging;
    /// <summary>
    /// Object position minus mouse position at press time; adding it back each frame keeps the
    /// element from jumping so that its pivot lands under the cursor.
    /// </summary>
    private Vector2 _offset;

    private void Awake()
    {
        if ( _draggedObject == null )
        {
            _draggedObject = GetComponent<RectTransform> ( );
        }
    }

    public void Update()
    {
        if ( _dragging )
        {
            _draggedObject.transform.position = new Vector2 ( Input.mousePosition.x, Input.mousePosition.y ) + _offset;
            if ( _preventGoingOutScreen )
            {
                Vector2 position = _draggedObject.anchoredPosition;
                // The bounds treat anchoredPosition as measured from the screen center and keep
                // half the rect inside, e.g. a 1920-wide screen, scale 1 and width 200 give -860
                // to 860.
                float minX = (-Screen.width / 2.0f) / _draggedObject.transform.lossyScale.x + _draggedObject.rect.width / 2.0f;
                float maxX = ( Screen.width / 2.0f) / _draggedObject.transform.lossyScale.x - _draggedObject.rect.width / 2.0f;
                float minY = (-Screen.height / 2.0f ) / _draggedObject.transform.lossyScale.y + _draggedObject.rect.height / 2.0f;
                float maxY = ( Screen.height / 2.0f ) / _draggedObject.transform.lossyScale.y - _draggedObject.rect.height / 2.0f;
                _draggedObject.anchoredPosition = new Vector2 ( Mathf.Clamp ( position.x, minX, maxX ), Mathf.Clamp ( position.y, minY, maxY ) );
            }
        }
    }

    public void OnPointerDown ( PointerEventData eventData )
    {
        _dragging = true;
        _offset = new Vector2 ( _draggedObject.transform.position.x, _draggedObject.transform.position.y ) -
            new Vector2 ( Input.mousePosition.x, Input.mousePosition.y );
    }

    public void OnPointerUp ( PointerEventData eventData )
    {
        _dragging = false;
    }
}
