using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Slider that reports whether the pointer is held on it, so the manager seeks only on user drags.
/// </summary>
public class UnityVideoPlayerPlayBackSlider:Slider
{	
	/// <summary>
	/// 是否处于选中拖动中状态。
	/// </summary>
	/// <value><c>true</c> if is in selected state; otherwise, <c>false</c>.</value>
	public bool isInSelectedState{get; private set;}

	public override void OnPointerDown (PointerEventData eventData)
	{
		base.OnPointerDown (eventData);
		isInSelectedState = true;
	}

	public override void OnPointerUp (PointerEventData eventData)
	{
		base.OnPointerUp (eventData);
		isInSelectedState = false;
	}
}
