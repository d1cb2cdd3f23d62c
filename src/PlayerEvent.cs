/*
 * Turns a UI drag into a heading. Each drag frame projects the pointer onto the hovered
 * RectTransform and subtracts the point where the drag began. Player_t is then turned about Y to
 * face that offset. The empty pointer handlers only satisfy the event interfaces.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerEvent : MonoBehaviour , IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    Vector3 startPoint;

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        startPoint = PositionWithEventData(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 worldPoint = PositionWithEventData(eventData);
        Vector3 direction = worldPoint - startPoint;
        DoRotate(direction);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public Vector3 PositionWithEventData(PointerEventData eventData)
    {
        // Zero is returned when nothing under the pointer has a RectTransform.
        if (eventData.pointerEnter != null && eventData.pointerEnter.transform as RectTransform != null)
        {
            RectTransform trans = eventData.pointerEnter.transform as RectTransform;
            Vector3 worldPoint;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(trans, eventData.position, eventData.pressEventCamera, out worldPoint))
            {
            }
            return worldPoint;
        }
        return Vector3.zero;
    }

    public void DoRotate(Vector3 d)
    {
        // A zero y would divide by zero below, so the rotation is left as it is.
        if (d.y.Equals(0))
        {
            return;
        }
        // Atan covers only -90 to 90, so a downward drag adds 180: (1, 1) gives 45 and (1, -1)
        // gives -45 + 180 = 135.
        float angle = Mathf.Atan(d.x / d.y) * Mathf.Rad2Deg;
        if (d.y < 0)
        {
            angle += 180;
        }

        if (Player_t != null)
        {   
            Player_t.rotation = Quaternion.Euler(0, angle, 0);  
        }
    }
    public Transform Player_t;
}
