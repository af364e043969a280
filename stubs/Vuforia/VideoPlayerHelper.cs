// Stand-in for VideoPlayerHelper, the class of Vuforia's VideoPlayback sample that drives the native
// video player. Plain: nothing is decoded or drawn. Load takes a local file path (what the caller's
// download reports): READY when the file exists, else ERROR. The length comes from the .mp4's 'mvhd'
// box inside 'moov' (duration / timescale, version 0 or 1) when it has one, else 10 seconds; the
// video is 640x360. Playback goes by the clock (UnityEngine.Time.time): PLAYING (PLAYING_FULLSCREEN
// for a full-screen play), REACHED_END once past the length.
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Vuforia {

    public class VideoPlayerHelper {
        public enum MediaState { REACHED_END, PAUSED, STOPPED, PLAYING, READY, NOT_READY, ERROR, PLAYING_FULLSCREEN }
        public enum MediaType { ON_TEXTURE_FULLSCREEN }

        const int Width = 640, Height = 360;
        const float DefaultLength = 10f;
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
            byte[] data = File.ReadAllBytes(m_Filename);
            m_Length = Mvhd(data, 0, data.Length) ?? DefaultLength;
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

        /// <summary>The length in seconds from the 'mvhd' box among the boxes in [start, end) or inside 'moov', or null.</summary>
        static float? Mvhd(byte[] d, long start, long end) {
            for (long at = start; at + 8 <= end;) {
                long size = Read(d, at, 4), head = 8;
                string type = Encoding.ASCII.GetString(d, (int)at + 4, 4);
                if (size == 1 && at + 16 <= end) {
                    size = Read(d, at + 8, 8);
                    head = 16;
                } else if (size == 0) {
                    size = end - at;
                }
                if (size < head || at + size > end) {
                    return null;
                }
                if (type == "moov") {
                    return Mvhd(d, at + head, at + size);
                }
                if (type == "mvhd") {
                    bool v1 = d[at + head] == 1;
                    long p = at + head + (v1 ? 20 : 12);
                    if (p + (v1 ? 12 : 8) > at + size) {
                        return null;
                    }
                    long scale = Read(d, p, 4), duration = Read(d, p + 4, v1 ? 8 : 4);
                    return scale > 0 && duration > 0 ? (float)duration / scale : null;
                }
                at += size;
            }
            return null;
        }

        static long Read(byte[] d, long at, int count) {
            long v = 0;
            for (int i = 0; i < count; i++) {
                v = (v << 8) | d[at + i];
            }
            return v;
        }
    }
}
