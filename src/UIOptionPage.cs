/*
 * Builds an options menu from a prefab, with one button label for each TypeSet value between None
 * and Max, placed under an anchor. Each label carries its TypeSet value as its type code and calls
 * back into onLabelTrigger. That handler opens the user info page or asks the main manager to log
 * out. clearInfo destroys the tracked labels and hides the page; calling constructLabel twice
 * without clearInfo in between adds a second set of labels.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIOptionPage : MonoBehaviour {
    public enum TypeSet
    {
        None = 0,
        UserSet,
        Logout,
        Max
    }

    public UICampaignManager m_MainManager;

    [Header("UserInfo")]
    public UIUserInfoPage m_UserInfoPage;

    [Header("Label Prefab")]
    public GameObject labelPrefab;
    public RectTransform anchor;

    protected List<UIButtonLabel> m_LabelList = new List<UIButtonLabel>();

    public void constructLabel()
    {
        gameObject.SetActive(true);
        if (labelPrefab != null && anchor != null)
        {
            // Skips None and stops before Max, so the current enum yields two labels: UserSet and
            // Logout.
            for (int i = (int)TypeSet.UserSet; i < (int)TypeSet.Max; i++)
            {
                GameObject labelgo = GameObject.Instantiate(labelPrefab, anchor);
                UIButtonLabel curLabel = labelgo.GetComponent<UIButtonLabel>();
                // An instance without a UIButtonLabel stays in the hierarchy but is not tracked,
                // so clearInfo does not remove it.
                if (curLabel != null)
                {
                    innerConstrcutLabel(curLabel, i);
                    m_LabelList.Add(curLabel);
                }
            }
        }
    }

    private void innerConstrcutLabel(UIButtonLabel label, int typeIndex)
    {
        switch ((TypeSet)typeIndex)
        {
            case TypeSet.UserSet:
                label.setButton(typeIndex, "个人设置", new UIButtonLabel.OnClickEditableBar(onLabelTrigger));
                break;
            case TypeSet.Logout:
                label.setButton(typeIndex, "退出登录", new UIButtonLabel.OnClickEditableBar(onLabelTrigger));
                break;
            default:
                break;
        }
    }

    public void clearInfo()
    {
        // clear exist label
        foreach (UIButtonLabel label in m_LabelList)
        {
            // DestroyImmediate removes each label at once rather than at the end of the frame.
            GameObject.DestroyImmediate(label.gameObject);
        }
        m_LabelList.Clear();

        gameObject.SetActive(false);
    }

    private void onLabelTrigger(UIButtonLabel label)
    {
        int gotType = label.m_Type;
        // Guards the cast so that codes outside the menu range do nothing.
        if (gotType > (int)TypeSet.None && gotType < (int)TypeSet.Max)
        {
            switch ((TypeSet)gotType)
            {
                case TypeSet.UserSet:
                    m_UserInfoPage.constructLabel();
                    break;
                case TypeSet.Logout:
                    onLogout();
                    break;
                default:
                    break;
            }
        }
    }

    private void onLogout()
    {
        m_MainManager.OnButtonClick("LogoutRequest");
    }
}
