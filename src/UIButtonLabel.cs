/*
 * A clickable label that shows a title, keeps an integer type code, and passes itself to a stored
 * callback when triggered.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonLabel : MonoBehaviour
{
    public Text m_BtnTitle;
    public delegate void OnClickEditableBar(UIButtonLabel labelBar);
    private OnClickEditableBar onClickCallback;

    public int m_Type { get; protected set; }

    public void setButton(int typeCode, string title, OnClickEditableBar cb)
    {
        m_Type = typeCode;
        m_BtnTitle.text = title;

        onClickCallback = cb;
    }

    public void onTriggerAction()
    {
        // Nothing happens if setButton was never called or was given a null callback.
        if (onClickCallback != null)
        {
            onClickCallback(this);
        }
    }
}
