/*
 * Builds a vertical scroll list from a list of data items. Each item gets a prefab instance under
 * m_UnitAnchor, the rows are stacked top-down at a fixed height plus margin, and the view returns
 * to the top at the end of the frame. Buttons inside each row subscribe to the scroll's
 * proximateClick event, and those subscriptions are dropped when the list is cleared. Subclasses
 * override onScrollViewUnitSelected to react when a row is chosen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using AUIEvent = DoozyUI.UICanvas.Event;
using EUIEvent = DoozyUI.EventUI;
using DoozyUI;

public class UIAutoLayoutScorllList : MonoBehaviour {
    public delegate void OnScrollViewUnitSelected (UIInScrollListUnit unit);

	[Header ("Prefab")]
	public GameObject m_UiTeamUnitPrefab;

	[Header ("UI Area")]
	public RectTransform m_ListRect;
	public RectTransform m_UnitAnchor;
	public SolvatiaScrollRect m_CustomScroll;

	public Text m_EmptyNotifyText;

	public int m_UnitBarheight = 180;
	public int m_UnitMargin = 10;

	/// <summary>
	/// Running y offset of the next row, 0 or negative. After layout, its absolute value is the
	/// content height.
	/// </summary>
	public int fullOffsetToTop {
		get;
		private set;
	}

	protected List<UIInScrollListUnit> units = new List<UIInScrollListUnit>();

    /// <summary>
    /// Replaces any current content. An empty list leaves no rows and shows m_EmptyNotifyText if
    /// one is set. The prefab must carry a UIInScrollListUnit component.
    /// </summary>
    public void setContentList(List<UIInScrollListUnitDataInterface> unitDatas)
    {
        ClearAll();

        foreach (UIInScrollListUnitDataInterface data in unitDatas)
        {
            GameObject newUnit = Instantiate(m_UiTeamUnitPrefab, m_UnitAnchor);
            UIInScrollListUnit unitScript = newUnit.GetComponent<UIInScrollListUnit>();

            SolvatiaInScrollButton[] buttons = newUnit.GetComponentsInChildren<SolvatiaInScrollButton>();
            foreach (SolvatiaInScrollButton button in buttons)
            {
                m_CustomScroll.proximateClick.AddListener (button.OnOuterScrollApproximateEndDrag);
            }

            unitScript.initData(data, onScrollViewUnitSelected);
            units.Add(unitScript);
        }

        recalcScorllArea();

        if (m_EmptyNotifyText != null)
        {
            if (units.Count == 0)
            {
                m_EmptyNotifyText.enabled = true;
            }
            else
            {
                m_EmptyNotifyText.enabled = false;
            }
        }
	}

    /// <summary>
    /// Listeners are removed before the rows are destroyed, so the scroll event stops pointing at
    /// buttons that are going away.
    /// </summary>
    public void ClearAll()
    {
		m_CustomScroll.proximateClick.RemoveAllListeners ();

        foreach (UIInScrollListUnit unit in units) {
            Destroy(unit.gameObject);
        }

        units.Clear();
    }

    /// <summary>
    /// m_ListRect is set to a single bar height. With the defaults 180 and 10, three rows sit at y
    /// 0, -190 and -380; fullOffsetToTop ends at -570, and the anchor height becomes 570.
    /// </summary>
    private void recalcScorllArea()
    {
        fullOffsetToTop = 0;
        Vector2 theSize = m_ListRect.sizeDelta;
        theSize.y = m_UnitBarheight;
        m_ListRect.sizeDelta = theSize;

        foreach (UIInScrollListUnit unit in units)
        {
            Vector2 unitPos = unit.rectTrans.anchoredPosition;
            unitPos.y = fullOffsetToTop;
            unit.rectTrans.anchoredPosition = unitPos;

            fullOffsetToTop -= m_UnitBarheight + m_UnitMargin;
        }
        theSize = m_UnitAnchor.sizeDelta;
        theSize.y = Mathf.Abs(fullOffsetToTop);
        m_UnitAnchor.sizeDelta = theSize;

        StartCoroutine (ResetScrollToTop());
    }

    protected virtual void onScrollViewUnitSelected(UIInScrollListUnit unit) {
    }

	/// <summary>
	/// Cached and reused, so each reset doesn't allocate a new yield instruction.
	/// </summary>
	private WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();

	/// <summary>
	/// Waits until the end of the frame so the resized content is in place before the view moves. A
	/// value of 1 is the top of a vertical scroll.
	/// </summary>
	private IEnumerator ResetScrollToTop() {
		yield return EndOfFrame;

		m_CustomScroll.verticalNormalizedPosition = 1;
	}
}
