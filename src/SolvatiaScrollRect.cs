/*
 * Extends ScrollRect with two end-of-drag checks. A drag that ends with updateNotifyRect below
 * updateThreasholdPoint raises scrollUpdateEvent with that rect's position. A drag that ends close
 * to where it began raises proximateClick, so buttons inside the list can still treat it as a tap.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[System.Serializable]
public class SolvatiaScrollRect : ScrollRect
{
    [System.Serializable]
    public class SolvatiaScrollRectUpdateEvent : UnityEvent<Vector2> { }

    [System.Serializable]
    public class SolvatiaScrollEndDrag : UnityEvent { }

    [Header("Update Notify")]
    public RectTransform updateNotifyRect;
    public RectTransform updateThreasholdPoint;
    public SolvatiaScrollRectUpdateEvent scrollUpdateEvent;

    [Header("Scroll Click")]
    public SolvatiaScrollEndDrag proximateClick;
    public float m_DragDistanceThreshold = 25f;

    Vector2 mClickDownPosition = Vector2.zero;

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        Debug.Log("SolvaTia OnBeginDrag");
        // The start point is taken when the drag begins, so OnEndDrag measures the displacement
        // from there.
        mClickDownPosition = eventData.position;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        Debug.Log("SolvaTia OnEndGrad");

        if (updateNotifyRect != null && updateThreasholdPoint != null)
        {
            if (updateNotifyRect.position.y < updateThreasholdPoint.position.y)
            {
                scrollUpdateEvent.Invoke(updateNotifyRect.position);   
            }
        }

        // Squared lengths avoid a square root. With the default threshold of 25 the limit is 625:
        // a (10, 20) drag gives 500 and clicks, while (15, 20) gives exactly 625 and does not.
        Vector2 delta = eventData.position - mClickDownPosition;
        float dragDistance = delta.sqrMagnitude;
        if (dragDistance < m_DragDistanceThreshold*m_DragDistanceThreshold)
        {
            proximateClick.Invoke();
        }
    }
}
