using UnityEngine;
using Vuforia;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// 
/// Changes made to this file could be overwritten when upgrading the Vuforia version. 
/// When implementing custom event handler behavior, consider inheriting from the 
/// DefaultTrackableEventHandler instead.
/// </summary>
public class SendMessageTrackableEventHandler : MonoBehaviour,
                                                ITrackableEventHandler
{
    #region PRIVATE_MEMBER_VARIABLES
  
    private TrackableBehaviour mTrackableBehaviour;

    #endregion // PRIVATE_MEMBER_VARIABLES



    #region UNTIY_MONOBEHAVIOUR_METHODS

    void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }

        // Children get OnTrackingLost at start, so they begin in the lost state before any
        // tracking event.
        OnTrackingLost();
    }

    #endregion // UNTIY_MONOBEHAVIOUR_METHODS



    #region PUBLIC_METHODS

    /// <summary>
    /// Implementation of the ITrackableEventHandler function called when the
    /// tracking state changes.
    /// </summary>
    public void OnTrackableStateChanged(
                                    TrackableBehaviour.Status previousStatus,
                                    TrackableBehaviour.Status newStatus)
    {
        // Only these three statuses count as found. Every other status is handled as lost.
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }

    #endregion // PUBLIC_METHODS



    #region PRIVATE_METHODS


    private void OnTrackingFound()
    {
        for (int i = 0, count = this.transform.childCount; i < count; ++i)
        {
            // Broadcast goes to each child's subtree, not to this object itself.
            // DontRequireReceiver lets children without a handler ignore it.
            this.transform.GetChild(i).gameObject.BroadcastMessage("OnTrackingFound", SendMessageOptions.DontRequireReceiver);
        }

    }


    private void OnTrackingLost()
    {
        for (int i = 0, count = this.transform.childCount; i < count; ++i)
        {
            this.transform.GetChild(i).gameObject.BroadcastMessage("OnTrackingLost", SendMessageOptions.DontRequireReceiver);
        }
    }

    #endregion // PRIVATE_METHODS
}
