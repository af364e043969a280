/*
 * Turns a login response JSON string into fields of an existing LoginResult. JsonUtility fills the
 * private LoginResultJson by matching field names to JSON keys, and the values are then copied
 * across. The identity string sets at most one role flag, and the permission list may set
 * otherPermission.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoginUtils
{
    [Serializable]
    class LoginResultJson
    {
        public int id;
        public string username;
        public string email;
        public string nickname;
        public string image;
        public string school;
        public string identity_type;
	    public int schoolid;
        public CustomKeyValue customkeyvalue;
        public string[] permission;
    }

    public static bool ParseFromJsonString(string dataStr, ref LoginResult m_LoginResult)
    {
        // JSON keys must match these field names exactly, for example schoolid and not schoolId;
        // keys missing from the JSON leave the defaults in place.
        LoginResultJson loginData = UnityEngine.JsonUtility.FromJson<LoginResultJson>(dataStr);
        if (loginData != null)
        {
            m_LoginResult.userId = loginData.id;

            //fill the login data
            m_LoginResult.nickname = loginData.nickname;
            m_LoginResult.email = loginData.email;
            m_LoginResult.image = loginData.image;
            m_LoginResult.school = loginData.school;
            m_LoginResult.schoolId = loginData.schoolid;
            m_LoginResult.customKeyValue = loginData.customkeyvalue;
            //determin the identity_type
            if (!string.IsNullOrEmpty(loginData.identity_type))
            {
                // Matching is exact and case-sensitive, and an unknown or empty identity sets no
                // flag. Flags are only ever set to true here, so a reused LoginResult should be
                // cleared first.
                if (loginData.identity_type == "student")
                {
                    m_LoginResult.isStudent = true;
                }
                else if (loginData.identity_type == "teacher")
                {
                    m_LoginResult.isTeacher = true;
                }
                else if (loginData.identity_type == "admin")
                {
                    m_LoginResult.isAdmin = true;
                }
                else if (loginData.identity_type == "superadmin")
                {
                    m_LoginResult.isSuperAdmin = true;
                }
            }

            //determin the otherPermission
            if (loginData.permission != null)
            {
                foreach (string perssion in loginData.permission)
                {
                    if (perssion == "some_other")
                    {
                        m_LoginResult.otherPermission = true;
                        break;
                    }
                }
            }

            return true;
        }

        // When parsing gives null, the target object is left unchanged.
        return false;
    }
}
