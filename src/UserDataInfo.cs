/*
 * Holds one user's profile (ids, display name, school, portrait URL, custom key-values, last
 * update time) and keeps it in step with server JSON. The portrait is loaded lazily:
 * getPortraitImage returns a cached sprite or a default sprite, or starts a single asynchronous
 * load whose completion fires onUserDataUpdated. Successful name and content updates fire the same
 * event. The class is Serializable so UsersDataManager can store it with BinaryFormatter; the
 * sprite, loading flag and event are NonSerialized and start fresh after loading.
 */
using UnityEngine;

using System;
using LitJson;

using AUIEvent = DoozyUI.UICanvas.Event;
using UnityEngine.Events;

[Serializable]
public class UserDataInfo : UIInScrollListUnitDataInterface
{
    /// <summary>
    /// Resources path of the fallback texture used when no portrait URL is set.
    /// </summary>
    public static readonly string DEFAULT_PORTRAIT = "logo_no_frame";

    /// <summary>
    /// Compared with the "code" value in server replies; only 1 counts as success.
    /// </summary>
    protected enum InfoUpdateResult
    {
        Fail = 0,
        Succeed = 1
    }

    /// <summary>
    /// Protected, so instances come from the static factories or from subclasses.
    /// </summary>
    protected UserDataInfo()
    {
    }

    public int uid
    {
        get;
        protected set;
    }

    public int schoolID
    {
        get;
        protected set;
    }

    [NonSerialized]
    private Sprite _portraitImage;
    [NonSerialized]
    private bool isInLoading = false;

    public string _name = "None";

    /// <summary>
    /// Setting null or empty stores "ID-" plus uid, so uid must be set first. For uid 42, an empty
    /// name becomes "ID-42".
    /// </summary>
    public string friendlyName
    {
        get
        {
            return _name;
        }
        protected set
        {
            if (string.IsNullOrEmpty(value))
            {
                _name = "ID-" + uid;
            }
            else
            {
                _name = value;
            }
        }
    }

    public string schoolName
    {
        get;
        protected set;
    }

    public string portraitURL
    {
        get;
        protected set;
    }

    public CustomKeyValue customKeyValue
    {
        get;
        set;
    }

    public DateTime lastUpdatedTime
    {
        get;
        protected set;
    }

    [NonSerialized]
    public UnityAction<UserDataInfo> onUserDataUpdated;

    /// <summary>
    /// The result can be null while a remote portrait is loading or if the default texture is
    /// missing, so callers should listen to onUserDataUpdated for the loaded sprite. The default
    /// sprite covers the whole texture with a centred pivot.
    /// </summary>
    public Sprite getPortraitImage()
    {
        if (_portraitImage != null)
        {
            return _portraitImage;
        }

        if (string.IsNullOrEmpty(portraitURL))
        {
            Texture2D defaultTex = Resources.Load<Texture2D>(DEFAULT_PORTRAIT);

            if (defaultTex != null)
            {
                _portraitImage = Sprite.Create(
                    defaultTex, 
                    new Rect(0f, 0f, defaultTex.width, defaultTex.height), 
                    new Vector2(0.5f, 0.5f));
            }
        }
        else
        {
            asyncLoadPotrait();
        }

        return _portraitImage;
    }

    /// <summary>
    /// Returns the walking achievement's progress number, or 0 when there is no custom data or no
    /// walking progress.
    /// </summary>
    public int getStepCount ()
    {
        if (customKeyValue != null)
        {
            AchieveProgress progress = customKeyValue.getProgress((int)AchievementManager.AchievementType.E_WALKING);
            if (progress != null)
            {
                return progress.number;
            }
        }
        return 0;
    }

    /// <summary>
    /// isInLoading allows only one request at a time; a call made during a load returns without
    /// sending another.
    /// </summary>
    private void asyncLoadPotrait()
    {
        if (isInLoading)
        {
            return;
        }

        isInLoading = true;
        StickmenNetwork.Instance.asyncLoadSprite(onSpriteLoad, portraitURL, false);
    }

    /// <summary>
    /// Expects a reply like {"code":1,"image":"&lt;url&gt;"}. Any other code, or a non-string
    /// image, leaves the portrait unchanged.
    /// </summary>
    public void updatePortrait(string resultCommand)
    {
        JsonData rootData = JsonMapper.ToObject(resultCommand);

        JsonData data = rootData["code"];

        if (data != null && data.IsInt && data.ValueAsInt() == (int)InfoUpdateResult.Succeed)
        {
            data = rootData["image"];
            if (data != null && data.IsString)
            {
                portraitURL = data.ValueAsString();
                asyncLoadPotrait();
            }
        }
    }

    /// <summary>
    /// Stores whatever sprite was loaded and clears the loading flag before notifying listeners.
    /// </summary>
    private void onSpriteLoad(Sprite spr)
    {
        _portraitImage = spr;
        isInLoading = false;

        //Send event:
        if (onUserDataUpdated != null)
        {
            onUserDataUpdated(this);
        }
    }

    /// <summary>
    /// Drops the cached sprite, so the next getPortraitImage loads it again.
    /// </summary>
    public void unloadImage()
    {
        _portraitImage = null;
    }

    public static UserDataInfo CreateCurrentUserDataInfo (int id, int sid, string nickName, string schName, string portrait, CustomKeyValue custom)
    {
        // uid is assigned before friendlyName in the initializer, so the empty-name fallback uses
        // the given id. lastUpdatedTime starts at MinValue, so updateContent accepts any later
        // server stamp.
        return new UserDataInfo () {
            uid = id,
            schoolID = sid,
            friendlyName = nickName,
            schoolName = schName,
            portraitURL = portrait,
            lastUpdatedTime = DateTime.MinValue,
            customKeyValue = custom
        };
    }

    /// <summary>
    /// Missing keys give empty strings, so a user without a nickname is named "ID-" plus the id.
    /// schoolID is -1 and schoolName is empty because this JSON supplies neither.
    /// </summary>
    public static UserDataInfo CreateUserDataInfoFromJsonData(int id, JsonData content)
    {
        JsonData portraitValue = content["image"];

        JsonData friendlyname = content["nickname"];

        JsonData updateTime = content["update_time"];
        DateTime datetime = DateTime.MinValue;
        if (updateTime != null)
        {
            datetime = SolvatiaServerTimeUtils.FromServerTimeJson(updateTime);
        }

        return new UserDataInfo () {
            uid = id,
            schoolID = -1,
            friendlyName = friendlyname != null ? friendlyname.ValueAsString() : string.Empty,
            schoolName = string.Empty,
            portraitURL = portraitValue != null ? portraitValue.ValueAsString() : string.Empty,
            lastUpdatedTime = datetime
        };
    }

    /// <summary>
    /// Applies newName only when the reply's code is 1, then fires onUserDataUpdated and returns
    /// true; otherwise it returns false and changes nothing.
    /// </summary>
    public bool updateInfo(string resultCommand, string newName)
    {
        JsonData rootData = JsonMapper.ToObject(resultCommand);

        rootData = rootData["code"];

        if (rootData != null && rootData.IsInt && rootData.ValueAsInt() == (int)InfoUpdateResult.Succeed)
        {
            friendlyName = newName;

            if (onUserDataUpdated != null)
            {
                onUserDataUpdated(this);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Content stamped older than lastUpdatedTime is ignored and returns false, while an equal time
    /// is applied; an applied stamp becomes lastUpdatedTime. Only string fields are taken, and the
    /// event fires even when nothing changed.
    /// </summary>
    public bool updateContent(JsonData content)
    {   
        JsonData updateTime = content["update_time"];
        if (updateTime != null)
        {
            DateTime date = SolvatiaServerTimeUtils.FromServerTimeJson(updateTime);
            if (lastUpdatedTime > date)
            {
                return false;
            }
            lastUpdatedTime = date;
        }

        JsonData friendlyNameJson = content["nickname"];
        if (friendlyNameJson != null && friendlyNameJson.IsString)
        {
            friendlyName = friendlyNameJson.ValueAsString();
        }

        JsonData profilePath = content["image"];
        if (profilePath != null && profilePath.IsString)
        {
            portraitURL = profilePath.ValueAsString();
            asyncLoadPotrait();
        }

        //Send event:
        if (onUserDataUpdated != null)
        {
            onUserDataUpdated(this);
        }

        return true;
    }

    /// <summary>
    /// Builds {"ids":[uid],"update_time":...} from this user's id and lastUpdatedTime.
    /// </summary>
    public string CreateUpdateCommand()
    {
        JsonData rootData = new JsonData();

        JsonData uidList = new JsonData();
        uidList.SetJsonType(JsonType.Array);
        uidList.Add(uid);

        rootData["ids"] = uidList;

        rootData["update_time"] = SolvatiaServerTimeUtils.ToSolvatiaServerTimeString(lastUpdatedTime);

        return JsonMapper.ToJson(rootData);
    }

    /// <summary>
    /// Wrapper so JsonUtility writes the value under the key customkeyvalue.
    /// </summary>
    [Serializable]
    private class CustomKeyValueJson
    {
        public CustomKeyValue customkeyvalue;
    }

    public string CreateCustomKeyValueCommand()
    {
        return JsonUtility.ToJson(new CustomKeyValueJson()
        {
            customkeyvalue = this.customKeyValue
        });
    }

    /// <summary>
    /// Builds {"nickname":newname}.
    /// </summary>
    public static string CreateInfoSumbitCommand(string newname)
    {
        JsonData rootData = new JsonData();
        rootData["nickname"] = newname;

        return JsonMapper.ToJson(rootData);
    }
}
