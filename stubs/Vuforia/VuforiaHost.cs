// Stand-in for the device camera pointed at a picture: the player's `scan NAME` (not a Vuforia API).
// A scan is seen only while the camera runs (CameraDevice started, e.g. by an enabled
// VuforiaBehaviour or an EnableVuforia); then the trackable whose TrackableName is NAME, if it can be
// tracked (active and enabled, its dataset active in a running ObjectTracker), becomes TRACKED and
// every other tracked trackable becomes NOT_FOUND; each change tells the trackable's registered
// ITrackableEventHandlers (the lost ones first).
using System.Linq;
using UnityEngine;

namespace Vuforia {

    public static class VuforiaHost {
        /// <summary>The camera finds the image target NAME; returns whether it is now tracked.</summary>
        public static bool Scan(string name) {
            if (!CameraDevice.Instance.m_Running) {
                Debug.Log("Vuforia: scan " + name + ": the camera is off, nothing is seen");
                return false;
            }
            TrackableBehaviour found = StateManager.Live().FirstOrDefault(b => b.TrackableName == name && b.Trackable);
            Debug.Log("Vuforia: scan " + name + (found == null ? ": no image target of that name can be tracked now" : ": tracked (" + found.name + ")"));
            StateManager.Lose(b => b != found);
            if (found == null) {
                return false;
            }
            found.SetStatus(TrackableBehaviour.Status.TRACKED);
            return true;
        }
    }
}
