/*
 * Serializable data record for one achievement, holding raw integer codes beside display strings
 * and a sprite; the two properties cast the stored type and level integers to AchievementManager's
 * enums.
 */
using UnityEngine;

[System.Serializable]
public class AchievementDefine
{
    public int uid;
    public int type;
    public int level;
    public string icon;
    public Sprite iconSprite;
    public string title;
    public int number;
    public int unit;
    public string unitStr;
    public string unitDes;

    /// <summary>
    /// The cast does no range check, so a type value with no matching enum member comes back as an
    /// unnamed enum value.
    /// </summary>
    public AchievementManager.AchievementType achievementType
    {
        get
        {
            return (AchievementManager.AchievementType)type;
        }
    }

    public AchievementManager.AchievementLevel achievementLevel
    {
        get
        {
            return (AchievementManager.AchievementLevel)level;
        }
    }
}
