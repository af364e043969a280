/*
 * Represents one selectable answer row. setUnitProperty gives it an index, text and callback,
 * clears its toggle, and sets the row height to the text's preferred height plus marginForText,
 * e.g. 56 + 20 = 76.
 */
using UnityEngine;
using UnityEngine.UI;

public class QASelectUnit : MonoBehaviour
{
    public RectTransform rectTrans;
    public Text answerText;
    public SolvatiaInScrollToggle toggle;
    public int marginForText = 20;
    public int index { get; private set; }
    public int textHeight { get; private set; }

    protected OnStateToggle onStateToggle;

    /// <summary>
    /// Forwards the toggle state with this row's index; setUnitProperty must have set the callback
    /// first.
    /// </summary>
    public void onUnitToggle(bool state)
    {
        onStateToggle(index, state);
    }

    public void setUnitProperty(int idx, string answerStr, QASelectUnit.OnStateToggle cb)
    {
        this.index = idx;
        this.answerText.text = answerStr;
        this.onStateToggle = cb;
        this.toggle.isOn = false;

        Vector2 sizeDelta = rectTrans.sizeDelta;
        this.textHeight = (int)answerText.preferredHeight + this.marginForText;
        sizeDelta.y = this.textHeight;
        this.rectTrans.sizeDelta = sizeDelta;        
    }

    public delegate void OnStateToggle(int idx, bool state);
}
