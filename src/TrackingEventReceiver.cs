using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Receives the OnTrackingFound and OnTrackingLost broadcast of SendMessageTrackableEventHandler
/// and invokes the calls that the inspector wires for each.
/// </summary>
public class TrackingEventReceiver : MonoBehaviour
{
    public UnityEvent m_OnTrackingFound = new UnityEvent();
    public UnityEvent m_OnTrackingLost = new UnityEvent();

    void OnTrackingFound()
    {
        m_OnTrackingFound.Invoke();
    }

    void OnTrackingLost()
    {
        m_OnTrackingLost.Invoke();
    }
}
