/*
 * Animates a scan line by writing position, range and width floats to the material's shader each
 * frame; when m_AutoTrackable is set, the line turns itself off while any Vuforia trackable is
 * active and back on when none is.
 */
using UnityEngine;
using System.Collections;
using Vuforia;
using System.Linq;
using System.Collections.Generic;

public class ScanLineBehaviour : MonoBehaviour
{
    public bool m_AutoTrackable = false;
    public float m_ScanTime = 4.0f;
    public float m_WaitTime = 2.0f;

    public int m_ScanPixels = 3;
    public float m_LineWidth = 0.1f;
    public bool m_ScanEnabled = true;

    private Material mMaterial;

    void Start()
    {
        mMaterial = GetComponent<MeshRenderer>().material;
    }

    void Update()
    {
        if (m_AutoTrackable)
        {
            IEnumerable<TrackableBehaviour> behaviours = TrackerManager.Instance.GetStateManager().GetActiveTrackableBehaviours();

            if (behaviours.Count() > 0)
            {
                m_ScanEnabled = false;
            }
            else
            {
                m_ScanEnabled = true;
            }
        }

        if (m_ScanEnabled)
        {
            // With a scan time of 4 and a wait time of 2, the cycle is 6000 ms. At Time.time 7.5
            // this gives 7500 % 6000 = 1500, so the line position is 1500 / 4000 - 0.1 = 0.275;
            // during the wait (4000 to 5999 ms) it runs from 0.9 up to about 1.4. The scan range
            // is m_ScanPixels over the screen width: 3 / 1080 is about 0.0028.
            int currentTime = ((int)(Time.time * 1000.0f)) % ((int)((m_ScanTime + m_WaitTime) * 1000.0f));
            float linePos = ((float)(currentTime)) / (m_ScanTime * 1000.0f) - m_LineWidth;
            float scanRange = (float)m_ScanPixels / (float)Screen.width;
            mMaterial.SetFloat("_LinePos", linePos);
            mMaterial.SetFloat("_LineScanRange", scanRange);
            mMaterial.SetFloat("_m_LineWidth", m_LineWidth);
        }
        else
        {
            mMaterial.SetFloat("_LinePos", 0.0f);
            mMaterial.SetFloat("_LineScanRange", 0.0f);
            mMaterial.SetFloat("_m_LineWidth", 0.0f);
        }
    }

    /// <summary>
    /// Enable scan line
    /// </summary>
    public bool ScanEnabled
    {
        get
        {
            return m_ScanEnabled;
        }
        set
        {
            m_ScanEnabled = value;
        }
    }
}
