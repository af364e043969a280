// Stand-in for Vuforia's AR engine and camera (Vuforia), plain: CameraDevice keeps whether the camera
// runs (stopping it loses every tracked target); VuforiaBehaviour (the ARCamera of an AR scene) is
// what starts the camera when enabled, as Vuforia does, and stops it when disabled or destroyed;
// VuforiaRenderer answers one fixed renderer API, GL_20; VideoBackgroundManager only keeps its flag
// (no camera picture is drawn).
using UnityEngine;

namespace Vuforia {

    public class CameraDevice {
        public static readonly CameraDevice Instance = new CameraDevice();
        internal bool m_Running;

        public bool Start() { m_Running = true; return true; }
        public bool Stop() {
            m_Running = false;
            StateManager.Lose(b => true);
            return true;
        }
    }

    public class VuforiaBehaviour : MonoBehaviour {
        public static VuforiaBehaviour Instance { get { return FindObjectOfType<VuforiaBehaviour>(); } }
        void OnEnable() { CameraDevice.Instance.Start(); }
        void OnDisable() { CameraDevice.Instance.Stop(); }
    }

    public class VuforiaRenderer {
        public enum RendererAPI { GL_20 }
        public static readonly VuforiaRenderer Instance = new VuforiaRenderer();
        public RendererAPI GetRendererAPI() { return RendererAPI.GL_20; }
    }

    public class VideoBackgroundManager {
        public static readonly VideoBackgroundManager Instance = new VideoBackgroundManager();
        internal bool m_Enabled = true;
        public void SetVideoBackgroundEnabled(bool value) { m_Enabled = value; }
    }
}
