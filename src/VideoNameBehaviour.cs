/*
 * Exposes video, thumbnail and scan-thumbnail URLs as properties that forward to a linked playback
 * component; with no component linked, reads return an empty string and writes are silently
 * dropped.
 */
using UnityEngine;


public class VideoNameBehaviour : MonoBehaviour
{

		/// <summary>
		/// All three properties read and write through this one reference.
		/// </summary>
		public NetworkVideoPlaybackBehaviour m_VideoPlayback;

		public string videoUrl {
				get {
						return m_VideoPlayback == null?string.Empty:m_VideoPlayback.url;
				}
				set {
						if (m_VideoPlayback != null) {
								m_VideoPlayback.url = value;
						}
				}
		
		}

		public string thumbUrl {
				get {
						return m_VideoPlayback == null?string.Empty:m_VideoPlayback.thumb;
				}
				set {
						if (m_VideoPlayback != null) {
								m_VideoPlayback.thumb = value;
						}
				}
		}

		public string scanThumbUrl {
				get {
						return m_VideoPlayback == null?string.Empty:m_VideoPlayback.scan_thumb;
				}
				set {
						if (m_VideoPlayback != null) {
								m_VideoPlayback.scan_thumb = value;
						}
				}
		}
}
