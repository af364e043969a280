using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Button that fires its click when the parent SolvatiaScrollRect reports a drag shorter than its
/// threshold, so a press that starts a small scroll still counts as a tap.
/// </summary>
public class SolvatiaInScrollButton : Button 
{
    private enum InScrollClickState
    {
        Idle = 0,
        PressDown,
        Cancel,
    }

    private InScrollClickState mCustomClickState = InScrollClickState.Idle;

    private SolvatiaScrollRect m_scroll = null;
    
    [SerializeField] protected bool m_autoRegister = true;

    public override void OnPointerDown(PointerEventData eventData)
    {
        // Drag events start at once instead of after the EventSystem threshold, so the scroll rect
        // receives the whole gesture and judges the distance itself.
        eventData.useDragThreshold = false;
        base.OnPointerDown(eventData);
        mCustomClickState = InScrollClickState.PressDown;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        // Leaving the button before release drops the pending press, so the next short end-drag
        // does not click it.
        if (mCustomClickState == InScrollClickState.PressDown)
        {
            mCustomClickState = InScrollClickState.Idle;
        }
    }

    /// <summary>
    /// Called by the scroll rect's proximateClick; it clicks only after a press on this button while
    /// it is interactable, and always returns to Idle, so one press gives at most one click.
    /// </summary>
    public void OnOuterScrollApproximateEndDrag()
    {
        if (mCustomClickState == InScrollClickState.PressDown && IsInteractable())
        {
            onClick.Invoke();
        }
        mCustomClickState = InScrollClickState.Idle;
    }

#region in-scroll auto-registe/unregiste
    /// <summary>
    /// The nearest SolvatiaScrollRect ancestor is found once and cached; with no such ancestor the
    /// button never receives end-drag clicks.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (m_autoRegister)
        {
            if (m_scroll == null)
            {
                for (Transform p = transform.parent; p != null; p = p.parent)
                {
                    SolvatiaScrollRect result = p.GetComponent<SolvatiaScrollRect>();
                    if (result != null)
                    {
                        m_scroll = result;
                        break;
                    }
                }            
            }

            if (m_scroll != null)
            {
                m_scroll.proximateClick.AddListener(OnOuterScrollApproximateEndDrag);
            }
        }
    }

    /// <summary>
    /// Removes the listener added in OnEnable so a disabled button is not clicked and enable cycles
    /// do not stack listeners.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        if (m_autoRegister && m_scroll != null)
        {
            m_scroll.proximateClick.RemoveListener(OnOuterScrollApproximateEndDrag);
        }
    }
#endregion

}
