/*
 * Holds the signed-in user's data and the achievement records stored with it. LoginResult is a
 * property bag whose isError starts true and whose strings start empty, and LoginUtils fills it
 * from the login response. CustomKeyValue wraps an AchievementRecord and finds progress and unlock
 * entries by key with a linear scan.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoginResult
{
	/// <summary>
	/// Error is the default state, so a result counts as failed until something sets isError to
	/// false.
	/// </summary>
	private bool m_IsError = true;
	private int m_UserId = 0;
	private string m_Number = string.Empty;
	private string m_Email = string.Empty;
    private string m_Nickname  = string.Empty;
    private string m_Image = string.Empty;
    private string m_School = string.Empty;
    private int m_SchoolId;
    private bool m_IsStudent = false;
    private bool m_IsTeacher = false;
    private bool m_IsAdmin = false;
    private bool m_IsSuperAdmin = false;
    private bool m_otherPermission = false;
    /// <summary>
    /// Stays null until it is assigned, for example by LoginUtils from the parsed response.
    /// </summary>
    private CustomKeyValue m_customKeyValue;

	public bool isError
	{
		get { return m_IsError; }
		set { m_IsError = value; }
	}

	public int userId
	{
		get { return m_UserId; }
		set { m_UserId = value; }
	}
    
	public int schoolId
	{
		get { return m_SchoolId; }
		set { m_SchoolId = value; }
	}

	public bool isStudent
	{
		get { return m_IsStudent; }
		set { m_IsStudent = value; }
	}

    public bool isTeacher
    {
        get { return m_IsTeacher; }
        set { m_IsTeacher = value; }
    }

    public bool isAdmin
    {
        get { return m_IsAdmin; }
        set { m_IsAdmin = value; }
    }
    
    public bool isSuperAdmin
    {
        get { return m_IsSuperAdmin; }
        set { m_IsSuperAdmin = value; }
    }

    public string number
	{
		get { return m_Number; }
		set { m_Number = value; }
	}

	public string email
	{
		get { return m_Email; }
		set { m_Email = value; }
	}

    public string nickname
    {
        get { return m_Nickname; }
        set { m_Nickname = value; }
    }

    public string image
    {
        get { return m_Image; }
        set { m_Image = value; }
    }

    public string school
    {
        get { return m_School; }
        set { m_School = value; }
    }

    /// <summary>
    /// LoginUtils does not set cookie, sessionId or csrftoken; NativeInteractive reads sessionId
    /// and csrftoken to pass them to the native entrance page.
    /// </summary>
    private string m_Cookie = string.Empty;
    public string cookie
    {
        get { return m_Cookie; }
        set { m_Cookie = value; }
    }

    private string m_SessionId = string.Empty;
    public string sessionId
    {
        get { return m_SessionId; }
        set { m_SessionId = value; }
    }

    private string m_Csrftoken = string.Empty;
    public string csrftoken
    {
        get { return m_Csrftoken; }
        set { m_Csrftoken = value; }
    }

    public CustomKeyValue customKeyValue
    {
        get { return m_customKeyValue; }
        set { m_customKeyValue = value; }
    }

    public bool otherPermission
    {
        get { return m_otherPermission; }
        set { m_otherPermission = value; }
    }

    /// <summary>
    /// Returns the fields assigned below to their start values, including isError back to true;
    /// fields not listed here keep their current values.
    /// </summary>
    public void Clear()
    {
        m_IsError = true;
        m_UserId = 0;
        m_SchoolId = 0;
        m_IsStudent = false;
        m_IsTeacher = false;
        m_otherPermission = false;
        m_Number = string.Empty;
        m_Email = string.Empty;
        m_Nickname = string.Empty;
        m_Image = string.Empty;
        m_School = string.Empty;
        m_Cookie = string.Empty;
        m_SessionId = string.Empty;
        m_Csrftoken = string.Empty;
    }
}

#region for achivement
[Serializable]
public class AchievementRecord
{
    /// <summary>
    /// JsonUtility fills these lists by field name, so the JSON keys must be unlock and progress.
    /// </summary>
    public List<AchieveUnlock> unlock;
    public List<AchieveProgress> progress;
}

[Serializable]
public class AchieveUnlock
{
    public int uid;
    public string date;
}

[Serializable]
public class AchieveProgress
{
    public int type;
    public int number;
}
#endregion

#region for keyvalue
[Serializable]
public class CustomKeyValue
{
    public AchievementRecord achievement;

    /// <summary>
    /// Returns the first entry whose type equals the argument, or null when achievement, its
    /// progress list or a matching entry is absent. For example, with entries of types 1 and 3,
    /// getProgress(3) returns the second entry and getProgress(2) returns null.
    /// </summary>
    public AchieveProgress getProgress(int type)
    {
        if (achievement != null && achievement.progress != null)
        {
            foreach (AchieveProgress item in achievement.progress)
            {
                if (item.type == type) return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Same scan as getProgress, matching uid against the unlock list.
    /// </summary>
    public AchieveUnlock getUnlock(int uid)
    {
        if (achievement != null && achievement.unlock != null)
        {
            foreach (AchieveUnlock item in achievement.unlock)
            {
                if (item.uid == uid) return item;
            }
        }

        return null;
    }
}
#endregion
