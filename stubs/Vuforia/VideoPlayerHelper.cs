// Stand-in for VideoPlayerHelper, the class of Vuforia's VideoPlayback sample that drives the native
// video player. Plain: nothing is decoded or drawn. Load takes a local file path (what the caller's
// download reports): READY when the file exists, else ERROR. The length is the VideoPlayer
// stand-in's (the .mp4's movie header, else 10 seconds); the video is 640x360. Playback goes by the clock (UnityEngine.Time.time): PLAYING (PLAYING_FULLSCREEN
// for a full-screen play), REACHED_END once past the length.
using System;
using System.IO;
using UnityEngine;

namespace Vuforia {

    public class VideoPlayerHelper {
        public enum MediaState { REACHED_END, PAUSED, STOPPED, PLAYING, READY, NOT_READY, ERROR, PLAYING_FULLSCREEN }
        public enum MediaType { ON_TEXTURE_FULLSCREEN }

        const int Width = 640, Height = 360;
        string m_Filename;
        MediaState m_State = MediaState.NOT_READY;
        float m_Length, m_Position, m_PlayedAt;

        bool Playing { get { return m_State == MediaState.PLAYING || m_State == MediaState.PLAYING_FULLSCREEN; } }
        bool Loaded { get { return m_State != MediaState.NOT_READY && m_State != MediaState.ERROR; } }
        float Position { get { return Math.Min(Playing ? m_Position + Time.time - m_PlayedAt : m_Position, m_Length); } }

        public void SetFilename(string filename) { m_Filename = filename; }
        public bool Init(VuforiaRenderer.RendererAPI api) { m_State = MediaState.NOT_READY; return true; }
        public bool Deinit() { m_State = MediaState.NOT_READY; m_Position = 0; return true; }

        public bool Load(string filename, MediaType requestedType, bool playOnTextureImmediately, float seekPosition) {
            m_Filename = filename ?? m_Filename;
            if (!File.Exists(m_Filename)) {
                m_State = MediaState.ERROR;
                return false;
            }
            m_Length = (float)UnityEngine.Video.VideoPlayer.Seconds(m_Filename);
            m_State = MediaState.READY;
            m_Position = Math.Clamp(seekPosition, 0, m_Length);
            if (playOnTextureImmediately) {
                Play(false, seekPosition);
            }
            return true;
        }

        public MediaState GetStatus() {
            if (Playing && Position >= m_Length) {
                m_Position = m_Length;
                m_State = MediaState.REACHED_END;
            }
            return m_State;
        }
        public MediaState UpdateVideoData() { return GetStatus(); }
        public bool IsPlayableOnTexture() { return Loaded; }
        public void SetVideoTexturePtr(IntPtr texturePtr) { }
        public int GetVideoWidth() { return Width; }
        public int GetVideoHeight() { return Height; }
        public float GetLength() { return m_Length; }
        public float GetCurrentPosition() { return Position; }

        public bool Play(bool fullScreen, float seekPosition) {
            if (!Loaded) {
                return false;
            }
            m_Position = Math.Clamp(seekPosition, 0, m_Length);
            m_PlayedAt = Time.time;
            m_State = fullScreen ? MediaState.PLAYING_FULLSCREEN : MediaState.PLAYING;
            return true;
        }
        public void OnPause() {
            if (Playing && GetStatus() != MediaState.REACHED_END) {
                m_Position = Position;
                m_State = MediaState.PAUSED;
            }
        }
        public void SeekTo(float position) {
            if (Loaded) {
                m_Position = Math.Clamp(position, 0, m_Length);
                m_PlayedAt = Time.time;
            }
        }
    }
}
