using UnityEngine;
using UnityEngine.Video;

[RequireComponent(typeof(VideoPlayer))]
public class NetworkVideoPlayer : MonoBehaviour
{
	public string m_FilePath;

	VideoPlayer m_VideoPlayer;

	// Use this for initialization
	void Start ()
	{
		m_VideoPlayer = GetComponent<VideoPlayer>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// A touch counts only in the frame it begins, so a held finger toggles pause and play
		// once.
		if(Input.GetKeyDown(KeyCode.Space) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
		{
			// An empty url means nothing has been fetched yet; once set, taps only toggle
			// playback.
			if(string.IsNullOrEmpty(m_VideoPlayer.url))
			{
				StickmenNetwork.Instance.DownloadResource(m_FilePath, (bool bSuccess, string path, WWW www) =>
				{
					if(bSuccess)
					{
						// The downloaded path is local, so it is turned into a file URL for the
						// player.
						m_VideoPlayer.url = "file://" + path;
						m_VideoPlayer.Prepare();
						
						m_VideoPlayer.Play();
					}
				}, null);
			}
			else if(m_VideoPlayer.isPlaying)
			{
				m_VideoPlayer.Pause();
			}
			else
			{
				m_VideoPlayer.Play();
			}
		}
	}
}
