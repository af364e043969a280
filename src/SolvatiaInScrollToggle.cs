using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Toggle counterpart of SolvatiaInScrollButton; nothing here registers it with a scroll rect, so
/// OnOuterScrollApproximateEndDrag must be hooked up from outside.
/// </summary>
public class SolvatiaInScrollToggle : Toggle 
{
    private enum InScrollClickState
    {
        Idle = 0,
        PressDown,
        Cancel,
    }

    private InScrollClickState mCustomClickState = InScrollClickState.Idle;

    public override void OnPointerDown(PointerEventData eventData)
    {
        eventData.useDragThreshold = false;
        base.OnPointerDown(eventData);
        mCustomClickState = InScrollClickState.PressDown;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (mCustomClickState == InScrollClickState.PressDown)
        {
            mCustomClickState = InScrollClickState.Idle;
        }
    }

    public void OnOuterScrollApproximateEndDrag()
    {

        // A non-interactable toggle keeps its value, but the pending press is still cleared.
        if (mCustomClickState == InScrollClickState.PressDown && interactable)
        {
            isOn = !isOn;
        }
        mCustomClickState = InScrollClickState.Idle;
    }
}
