using UnityEngine;
using Vuforia;

/// <summary>
/// Tells the QA game that the image target of a scan question was found.
/// </summary>
public class ARQuestionImageTarget : MonoBehaviour, ITrackableEventHandler
{
    public string arIdName;
    public QAGame m_GameManager;

    void Start()
    {
        TrackableBehaviour trackable = GetComponent<TrackableBehaviour>();
        if (trackable)
        {
            trackable.RegisterTrackableEventHandler(this);
        }
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        if ((newStatus == TrackableBehaviour.Status.DETECTED ||
             newStatus == TrackableBehaviour.Status.TRACKED ||
             newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED) && m_GameManager != null)
        {
            m_GameManager.onFoundARTarget(arIdName);
        }
    }
}
