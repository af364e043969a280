/*
 * Shows the achievement grid each time it is enabled. It shows a wait indicator, resizes grid
 * cells so m_cellNumber columns fill the content width, and scales every AchievementItem child by
 * the same factor. It then requests definitions from AchievementManager; on success it fills the
 * items in level-then-type order for the logged-in user, preferring unlock records over progress,
 * and on failure it shows the failure tip. Toggle flips visibility, and the debug method adds test
 * progress and submits it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementPage : MonoBehaviour
{
    [SerializeField]
    protected GameObject m_progress; // wait progress;
    [SerializeField]
    protected GameObject m_failedTip;
    [SerializeField]
    protected RectTransform m_contentView;
    [SerializeField]
    protected Vector2 m_cellSize;
    /// <summary>
    /// Column count; it divides the content width, so it must be greater than zero.
    /// </summary>
    [SerializeField]
    protected int m_cellNumber = 4;

    protected GridLayoutGroup m_grid;

    void Awake()
    {
        m_progress.SetActive(false);
        if ( m_failedTip)
        {
            m_failedTip.SetActive(false);
        }
        m_grid = m_contentView.GetComponent<GridLayoutGroup>();
    }

    // Use this for initialization
    void Start()
    {

    }

    private void OnEnable()
    {
        m_progress.SetActive(true);
        if (m_failedTip)
        {
            m_failedTip.SetActive(false);
        }

        // resize cell size to fit screen width
        float contentWidth = m_contentView.rect.width - m_grid.padding.left - m_grid.padding.right - (m_cellNumber - 1) * m_grid.spacing.x;
        float cellScale = contentWidth / m_cellNumber / m_cellSize.x;
        float _height = m_cellSize.y * cellScale;
        // Reuses the variable as the new cell width, which equals the usable width divided by the
        // column count.
        contentWidth = m_cellSize.x * cellScale;
        m_grid.cellSize = new Vector2(contentWidth, _height);
        //resize scale cell content
        AchievementItem[] items = m_contentView.GetComponentsInChildren<AchievementItem>(true);
        // The same factor scales each item's layout, so content designed at m_cellSize fits the
        // resized cell.
        Vector2 vecitemSize = new Vector2(cellScale, cellScale);
        foreach (var item in items)
        {
            item.setSize(vecitemSize);
        }

        AchievementManager.Instance.GetAchievement(delegate (IList<AchievementDefine> achievements, bool result)
        {
            m_progress.gameObject.SetActive(false);
            if (result)
            {
                // Without a logged-in user, the items keep their previous contents and only the
                // wait indicator is hidden.
                if (StickmenNetwork.Instance.userDataManager.loginedUser != null)// logined
                {
                    AchievementItem[] achievementItems = m_contentView.GetComponentsInChildren<AchievementItem>(true);
                    CustomKeyValue ckv = StickmenNetwork.Instance.userDataManager.loginedUser.customKeyValue;
                    // Slot index equals level times type count plus type and advances even when no
                    // definition exists, so positions stay fixed. The child order must follow this
                    // layout, and at least level count times type count items must exist.
                    int index = 0;
                    for (int l = 0; l < (int)AchievementManager.AchievementLevel.E_COUNT; l++)
                    {
                        for (int i = 0; i < (int)AchievementManager.AchievementType.E_COUNT; i++)
                        {
                            AchievementDefine tempDefine = null;
                            // The first definition matching type and level is used; later
                            // duplicates are ignored.
                            foreach (var item in achievements)
                            {
                                if (item != null && item.type == i && item.level == l)
                                {
                                    tempDefine = item;
                                    break;
                                }
                            }
                            if (tempDefine != null)
                            {
                                AchieveProgress tempProgress = null;
                                AchieveUnlock tempUnlock = null;
                                if (ckv != null && ckv.achievement != null)
                                {
                                    if (ckv.achievement.unlock != null)
                                    {
                                        tempUnlock = ckv.getUnlock(tempDefine.uid);
                                    }
                                    // 优先显示最近的解锁。如果没有，才显示累计的
                                    if (tempUnlock == null && ckv.achievement.progress != null)
                                    {
                                        // Progress is looked up by type, not by definition id, so
                                        // every level of one type shows the same accumulated
                                        // count.
                                        tempProgress = ckv.getProgress(tempDefine.type);
                                    }
                                }
                                achievementItems[index].showAchievement(tempDefine, tempProgress, tempUnlock);
                            }
                            index++;
                        }
                    }
                }
            }
            else
            {
                // load failed
                if (m_failedTip != null)
                {
                    m_failedTip.SetActive(true);
                }
            }
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 切换显示隐藏
    /// </summary>
    public void Toggle()
    {
        // When there is a parent, the parent's active state flips, which also disables this page;
        // re-enabling it reruns OnEnable and reloads the grid.
        if (this.transform.parent != null)
        {
            this.transform.parent.gameObject.SetActive(!this.transform.parent.gameObject.activeSelf);
        }
        else
        {
            this.gameObject.SetActive(!this.gameObject.activeSelf);
        }
    }

    #region Debug Test
    /// <summary>
    /// 模拟获取一个成就，用于测试
    /// </summary>
    public void SimulateAddAchievement()
    {
        // normal
        AchievementManager.Instance.AddProgrss(AchievementManager.AchievementType.E_TEAM, 5, delegate (AchievementDefine define)
        {
            AchievementManager.OnAchievementEvent(define);
        });

        // must commmit all datas.
        StickmenNetwork.Instance.onSubmitCustomKeyValue(delegate (StickmenNetwork.RequestResult resultCode)
        {
        });
    }

    public void TryAgain()
    {
    }
    #endregion
}
