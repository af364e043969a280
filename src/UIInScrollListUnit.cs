/*
 * Base component for one row of UIAutoLayoutScorllList. It stores the list's selection callback
 * and exposes the RectTransform the list uses to position the row.
 */
using UnityEngine;
using UnityEngine.UI;

using AUIEvent = DoozyUI.UICanvas.Event;
using EUIEvent = DoozyUI.EventUI;
using DoozyUI;

[RequireComponent (typeof(RectTransform))]
public class UIInScrollListUnit : MonoBehaviour {
	protected UIAutoLayoutScorllList.OnScrollViewUnitSelected m_UnitClickCB;
	private RectTransform _selfRectTrans;
	/// <summary>
	/// Looked up on first use and then cached; RequireComponent guarantees it exists.
	/// </summary>
	public RectTransform rectTrans {
		get {
			if (_selfRectTrans == null) {
				_selfRectTrans = GetComponent<RectTransform> ();
			}
			return _selfRectTrans;
		}
	}

	/// <summary>
	/// Subclasses override this to display the data; the base only stores the callback.
	/// </summary>
	public virtual void initData(UIInScrollListUnitDataInterface dataInterface, UIAutoLayoutScorllList.OnScrollViewUnitSelected callback) {
		m_UnitClickCB = callback;
	}
}
