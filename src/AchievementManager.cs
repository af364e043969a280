//this script control the achievement notification
using UnityEngine;
using UnityEngine.Events;
using DoozyUI;
using System.Collections.Generic;

/// <summary>
/// Keeps the achievement definitions fetched from the server and the logged-in user's progress
/// toward them, and shows a notification with sound when one unlocks. UpdateAchievementConfig moves
/// a small state machine from none or failed to getting, then to success or failed. GetAchievement
/// either answers from that state at once or parks its callback until the fetch ends. AddProgrss
/// and UpdateProgress only act after a successful fetch. They clamp progress to the highest
/// threshold of the type and record each newly reached definition in the user's custom key-value
/// data. MergeAchievementConfig copies icon sprites from the inspector list into the server list by
/// uid, since the server data carries none.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Inspector-set definitions; they are only read by uid to supply icon sprites to the matching
    /// server definitions.
    /// </summary>
    [SerializeField]
    private List<AchievementDefine> m_localAchievementDefine;
    /// <summary>
    /// Server-supplied definitions; null until a fetch succeeds, and also null after a success
    /// whose JSON parsed to nothing.
    /// </summary>
    private List<AchievementDefine> mAchievementDefine;

    protected static AchievementManager _Instance;

    protected AudioSource mAudioSource;

    /// <summary>
    /// Shape that JsonUtility fills from the config response: an object whose "config" field is the
    /// array of definitions.
    /// </summary>
    protected class AchievementConfig
    {
        public List<AchievementDefine> config;
    }

    /// <summary>
    /// Shape of the progress response; only join_team is read, and any value of zero or below is
    /// ignored.
    /// </summary>
    [System.Serializable]
    class AchievementJson
    {
        public int join_team = 0;
    }

    private enum State
    {
        E_NONE,
        E_GETTING,
        E_SUCCESS,
        E_FAILED,
    }

    public enum AchievementType
    {
        E_WALKING,
        E_BALL,
        E_QA,
        E_TEAM,

        E_COUNT,
    }

    public enum AchievementLevel
    {
        E_COPPER,
        E_SILVER,
        E_GOLD,
        E_DIAMOND,
        E_HONOUR,

        E_COUNT,
    }

    private State mState = State.E_NONE;

    /// <summary>
    /// Holds at most one pending GetAchievement caller; a second call while a fetch is running
    /// replaces the first.
    /// </summary>
    private UnityAction<IList<AchievementDefine>, bool> mCallback = null;
    
    public static AchievementManager Instance
    {
        get { return _Instance; }
    }

    void Awake()
    {
        // Keeps the manager and its AudioSource alive across scene loads so fetched config and
        // state persist.
        DontDestroyOnLoad(this);
        // Whichever instance wakes last becomes Instance; the static OnAchievementEvent relies on
        // this being set.
        _Instance = this;
        mAudioSource = this.GetComponent<AudioSource>();
    }
    
    void Start () {

    }
    
    // Update is called once per frame
    void Update () {
	
	}
    //update local backup
    public void UpdateAchievementConfig()
    {
        // Starting is allowed only from none or failed, so repeated calls during a fetch or after
        // success send no new request.
        if(mState == State.E_NONE || mState == State.E_FAILED)
        {
            mState = State.E_GETTING;

            StickmenNetwork.Instance.OnGetAchievementConfigData(delegate (StickmenNetwork.RequestResult resultCode, string content)
            {
                // Reacts only if still getting, so a response arriving after the state has changed
                // is dropped.
                if(mState == State.E_GETTING)
                {
                    if(resultCode == StickmenNetwork.RequestResult.Succeed)
                    {
                        AchievementConfig config = JsonUtility.FromJson<AchievementConfig>(content);
                        if(config != null)
                        {
                            mAchievementDefine = config.config;

                            // Runs before the callback so the receiver already gets definitions
                            // with their icon sprites.
                            MergeAchievementConfig();
                        }
                        else
                        {
                            mAchievementDefine = null;
                        }

                        // A response that parsed to null still counts as success, leaving an empty
                        // (null) definition list.
                        mState = State.E_SUCCESS;

                        if(mCallback != null)
                        {
                            // The slot is cleared before the call, so a callback that calls
                            // GetAchievement again starts cleanly instead of being overwritten.
                            var tempCallback = mCallback;
                            mCallback = null;

                            tempCallback(mAchievementDefine, true);
                        }
                    }
                    else
                    {
                        mState = State.E_FAILED;

                        if(mCallback != null)
                        {
                            var tempCallback = mCallback;
                            mCallback = null;

                            // On failure the callback gets whatever definitions were loaded
                            // before, which may be null.
                            tempCallback(mAchievementDefine, false);
                        }
                    }
                }
            });
        }
    }
    //request team count and update data.
    public void UpdateProgress()
    {
        StickmenNetwork.Instance.OnGetAchievementProgress(delegate (string content)
        {
            AchievementJson achievement = null;
            if(!string.IsNullOrEmpty(content))
            {
                achievement = JsonUtility.FromJson<AchievementJson>(content);
            }

            // Missing, empty or non-positive join_team values leave local progress untouched.
            if(achievement != null && achievement.join_team > 0)
            {
                var userData = StickmenNetwork.Instance.userDataManager.loginedUser;
                if(userData != null)
                {
                    if(userData.customKeyValue == null)
                    {
                        userData.customKeyValue = new CustomKeyValue();
                    }
                    if(userData.customKeyValue.achievement == null)
                    {
                        userData.customKeyValue.achievement = new AchievementRecord();
                    }
                    if(userData.customKeyValue.achievement.progress == null)
                    {
                        userData.customKeyValue.achievement.progress = new List<AchieveProgress>();
                    }
                    AchieveProgress progress = userData.customKeyValue.getProgress((int)AchievementType.E_TEAM);
                    int team = 0;
                    if (progress == null)
                    {
                        team = achievement.join_team;
                    }
                    else
                    {
                        // Only the difference from stored progress is added; e.g. server 5 and
                        // stored 3 adds 2, while server 3 and stored 5 adds nothing.
                        team = achievement.join_team - progress.number;
                    }
                    if (team > 0)
                    {
                        bool unlock = false;
                        // resume local data.
                        AddProgrss(AchievementType.E_TEAM, team, delegate (AchievementDefine define)
                        {
                            OnAchievementEvent(define);
                            // unlock, submit CustomKeyValue.
                            unlock = true;
                        });
                        if (unlock)
                        {
                            // Custom key-value data is sent to the server only when something new
                            // unlocked, not for a bare progress change.
                            StickmenNetwork.Instance.onSubmitCustomKeyValue(null);
                        }
                    }
                }
            }
        });
    }

    /// <summary>
    /// Answers at once when the fetch is finished; otherwise the callback waits in mCallback and,
    /// from the none state, a fetch is started.
    /// </summary>
    public void GetAchievement(UnityAction<IList<AchievementDefine>, bool> callback)
    {
        if(mState == State.E_SUCCESS)
        {
            callback(mAchievementDefine, true);
        }
        else if(mState == State.E_FAILED)
        {
            callback(mAchievementDefine, false);
        }
        else if(mState == State.E_GETTING)
        {
            mCallback = callback;
        }
        else if(mState == State.E_NONE)
        {
            mCallback = callback;
            UpdateAchievementConfig();
        }
        else
        {

        }
    }

    public void OnCleared()
    {
    }

    /// <summary>
    /// Adds to the stored counter for the type, clamped to that type's highest threshold, then
    /// unlocks every definition of the type whose threshold is now met and that is not yet in the
    /// unlock list, calling callback once per new unlock.
    /// </summary>
    public void AddProgrss(AchievementType type, int number, UnityAction<AchievementDefine> callback)
    {
        // Without a successful fetch there are no thresholds to test, so progress is not counted
        // at all.
        if(mState != State.E_SUCCESS)
        {
            return;
        }

        var userData = StickmenNetwork.Instance.userDataManager.loginedUser;
        if(userData != null)
        {
            if(userData.customKeyValue == null)
            {
                userData.customKeyValue = new CustomKeyValue();
            }
            if(userData.customKeyValue.achievement == null)
            {
                userData.customKeyValue.achievement = new AchievementRecord();
            }
            if(userData.customKeyValue.achievement.progress == null)
            {
                userData.customKeyValue.achievement.progress = new List<AchieveProgress>();
            }
            
            AchieveProgress progress = userData.customKeyValue.getProgress((int)type);
            if(progress == null)
            {
                progress = new AchieveProgress();
                progress.type = (int)type;
                progress.number = 0;

                userData.customKeyValue.achievement.progress.Add(progress);
            }
            if(progress != null)
            {
                int max = GetMaxNumber(type);
                // Example: thresholds 10 and 50 give max 50; stored 45 plus 10 becomes 50, not 55.
                // A type with no definitions has max 0, so its counter stays 0.
                if((progress.number + number) > max)
                {
                    progress.number = max;
                }
                else
                {
                    progress.number += number;
                }

                if(mAchievementDefine != null)
                {
                    foreach (var define in mAchievementDefine)
                    {
                        if (define.type == (int)type && progress.number >= define.number)
                        {
                            // The uid check keeps a definition from unlocking twice when later
                            // progress calls pass its threshold again.
                            if (userData.customKeyValue.getUnlock(define.uid) == null)
                            {
                                AchieveUnlock unlock = new AchieveUnlock();
                                unlock.uid = define.uid;
                                // Date is year.month.day from the login date with no zero padding,
                                // so month 3 appears as "3".
                                unlock.date = string.Format("{0:D}.{1:D}.{2:D}",
                                    StickmenNetwork.Instance.LoginDate.Year,
                                    StickmenNetwork.Instance.LoginDate.Month,
                                    StickmenNetwork.Instance.LoginDate.Day);

                                if(userData.customKeyValue.achievement.unlock == null)
                                {
                                    userData.customKeyValue.achievement.unlock = new List<AchieveUnlock>();
                                }
                                userData.customKeyValue.achievement.unlock.Add(unlock);
                                //unlock achievement success
                                if(callback != null)
                                {
                                    callback(define);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the largest threshold among definitions of the type, 0 if there are none, or
    /// int.MaxValue when config is not loaded so nothing is clamped.
    /// </summary>
    public int GetMaxNumber(AchievementType type)
    {
        int max = 0;
        if (mState == State.E_SUCCESS && mAchievementDefine != null)
        {
            foreach (var def in mAchievementDefine)
            {
                if (def.type == (int)type && def.number > max)
                {
                    max = def.number;
                }
            }
        }
        else
        {
            max = int.MaxValue;
        }
        return max;
    }

    public static void OnAchievementEvent(AchievementDefine define)
    {
        if (define != null)
        {
            // The audio plays only when the shown notification carries an AchievementNotification
            // component; otherwise the title is shown silently.
            UINotification notification = UIManager.ShowNotification("AchievementNotification", -1f, false, string.Empty, define.title, null);
            if (notification != null)
            {
                AchievementNotification an = notification.GetComponent<AchievementNotification>();
                if (an != null)
                {
                    an.setIcon(define.iconSprite);
                    Instance.PlayAudio();
                }
            }
        }
    }

    protected void PlayAudio()
    {
        // A sound already playing is not restarted, so unlocks in quick succession do not cut it
        // off.
        if (mAudioSource != null && !mAudioSource.isPlaying)
        {
            mAudioSource.Play();
        }
    }

    protected void MergeAchievementConfig()
    {
        if (mAchievementDefine != null && m_localAchievementDefine != null)
        {
            for (int i = 0; i < mAchievementDefine.Count; ++i)
            {
                var network = mAchievementDefine[i];
                if (network != null)
                {
                    for (int j = 0; j < m_localAchievementDefine.Count; ++j)
                    {
                        var local = m_localAchievementDefine[j];
                        // The first local entry with the same uid wins; server definitions without
                        // a local match keep their current sprite.
                        if (local != null && local.uid == network.uid)
                        {
                            network.iconSprite = local.iconSprite;
                            break;
                        }
                    }
                }
            }
        }
    }
}
