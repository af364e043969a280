// Stand-in for the Unity engine's video player (UnityEngine.Video.VideoPlayer): nothing is decoded; it
// plays by the clock. The length comes from the .mp4's movie header where it has one; otherwise a
// video is 10 seconds long. The frame rate is a fixed 30 frames a second.
using System;
using System.IO;

namespace UnityEngine.Video {

    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, Stretch }

    public class VideoPlayer : MonoBehaviour {
        public VideoAspectRatio aspectRatio = VideoAspectRatio.FitHorizontally;
        /// <summary>
        /// Empty in this stub; Unity's Prepare starts loading the video ahead of playing.
        /// </summary>
        public void Prepare() { }
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public RenderTexture targetTexture;
        /// <summary>
        /// canSetTime and canSetPlaybackSpeed are always true here; in Unity they depend on the
        /// video source and platform.
        /// </summary>
        public bool canSetTime { get { return true; } }
        public bool canSetPlaybackSpeed { get { return true; } }
        public float playbackSpeed { get { return m_Speed; } set { m_Position = position; m_Since = Time.time; m_Speed = value; } }
        public float frameRate { get { return 30; } }
        public ulong frameCount { get; private set; }
        public bool isPlaying { get; private set; }
        string m_Url;
        double m_Position;
        float m_Since;
        float m_Speed = 1;

        public string url {
            get { return m_Url; }
            set { m_Url = value; m_Position = 0; frameCount = (ulong)(Seconds(value) * frameRate); }
        }

        double position { get { return isPlaying ? m_Position + (Time.time - m_Since) * m_Speed : m_Position; } }

        public long frame {
            get { return Math.Min((long)(position * frameRate), (long)frameCount); }
            set { m_Position = value / (double)frameRate; m_Since = Time.time; }
        }

        public void Play() { if (!isPlaying) { m_Since = Time.time; isPlaying = true; } }
        public void Pause() { m_Position = position; isPlaying = false; }
        public void Stop() { m_Position = 0; isPlaying = false; }

        void Update() {
            if (isPlaying && frame >= (long)frameCount) {
                Stop();
                loopPointReached?.Invoke(this);
            }
        }

        internal static double Seconds(string path) {
            try {
                byte[] d = File.ReadAllBytes(path.StartsWith("file://") ? new Uri(path).LocalPath : path);
                for (int i = 0; i + 32 < d.Length; i++) {
                    if (d[i] == 'm' && d[i + 1] == 'v' && d[i + 2] == 'h' && d[i + 3] == 'd') {
                        bool v1 = d[i + 4] == 1;
                        long scale = Read(d, i + (v1 ? 24 : 16), 4);
                        long duration = Read(d, i + (v1 ? 28 : 20), v1 ? 8 : 4);
                        return scale > 0 ? (double)duration / scale : 10;
                    }
                }
            } catch (IOException) {
            } catch (UriFormatException) {
            }
            return 10;
        }

        static long Read(byte[] d, int at, int n) {
            long v = 0;
            for (int i = 0; i < n; i++) {
                v = (v << 8) | d[at + i];
            }
            return v;
        }
    }
}
