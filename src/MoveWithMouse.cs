/*
 * Lets the user drag a UI element. Pointer positions in screen pixels are scaled into canvas units
 * by the canvas-to-screen size ratio. The element then keeps the offset it had from the press
 * point when the drag began.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class MoveWithMouse : MonoBehaviour, IBeginDragHandler, IDragHandler {

    Vector3 _startOffset;
    Vector2 _mul;
    RectTransform _canvas;

    private void Start()
    {
        _canvas = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<RectTransform>();
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        // Example: a canvas 1920 wide on a 960-pixel screen gives a factor of 2, so pointer x 100
        // maps to 200 canvas units.
        _mul = new Vector2(_canvas.sizeDelta.x / Screen.width,
            _canvas.sizeDelta.y / Screen.height);

        _startOffset = new Vector3(eventData.pressPosition.x * _mul.x,
            eventData.pressPosition.y * _mul.y,
            0) - GetComponent<RectTransform>().anchoredPosition3D;
    }

    public void OnDrag(PointerEventData eventData)
    {
        var newPos = new Vector3(eventData.position.x * _mul.x,
            eventData.position.y * _mul.y, 0);
        transform.localPosition = newPos - _startOffset;
    }

}
