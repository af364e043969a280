// Stand-in for Vuforia's trackables (Vuforia): TrackableBehaviour with its status and registered
// ITrackableEventHandlers, ImageTargetBehaviour (name and size from the dataset's .xml, or set in the
// inspector for a target placed in a scene) and TurnOffBehaviour (a plain component: nothing draws
// the target's own picture). A trackable is lost (NOT_FOUND) when it is disabled or deactivated.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia {

    public interface ITrackableEventHandler {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour {
        public enum Status { NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

        [SerializeField] string m_TrackableName;
        internal DataSet m_DataSet;
        readonly List<ITrackableEventHandler> m_Handlers = new List<ITrackableEventHandler>();

        public string TrackableName { get { return m_TrackableName; } internal set { m_TrackableName = value; } }
        public Status CurrentStatus { get; private set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) { m_Handlers.Add(handler); }

        /// <summary>Can the camera see it: active and enabled, and its dataset (if any) active in a running tracker.</summary>
        internal bool Trackable { get { return isActiveAndEnabled && (m_DataSet == null || m_DataSet.m_Active && m_DataSet.m_Tracker.m_Running); } }

        internal void SetStatus(Status status) {
            Status previous = CurrentStatus;
            if (previous == status) {
                return;
            }
            CurrentStatus = status;
            foreach (ITrackableEventHandler h in m_Handlers.ToArray()) {
                if (h is UnityEngine.Object o && o == null) {
                    continue;
                }
                try {
                    h.OnTrackableStateChanged(previous, status);
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }

        void Awake() { StateManager.s_Behaviours.Add(this); }
        void OnDisable() { SetStatus(Status.NOT_FOUND); }
    }

    public class ImageTargetBehaviour : TrackableBehaviour {
        [SerializeField] Vector2 m_Size;
        internal Vector2 Size { set { m_Size = value; } }
        public Vector2 GetSize() { return m_Size; }
    }

    public class TurnOffBehaviour : MonoBehaviour { }
}
