/*
 * Captures a region of the rendered screen to a PNG file and can pass the file to the platform
 * share call. doTakePhoto starts a coroutine that waits for the end of the frame and reads the
 * pixels inside the bounding box of the four corner transforms. It then writes the image under a
 * timestamped name in the share temp folder and shares the path when triggerShareAfterPhoto is
 * set. inProcessingPhoto stops a second capture from starting until the current one finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DoozyUI;
using System.IO;

public class UILeaderboardPhotoCliper : MonoBehaviour
{
    public Vector2 minSizeRequire = new Vector2(250, 250);

    public Transform tLT;
    public Transform tRT;
    public Transform tLB;
    public Transform tRB;

    public Camera clipCamera;

    public int maxPhotoWH = 1024;



    protected Vector2 screenLbPos;
    protected Vector2 screenRtPos;

    private bool inProcessingPhoto;

    public bool triggerShareAfterPhoto = true;

    void Awake()
    {
        if (clipCamera == null)
        {
            clipCamera = Camera.main;
        }
    }

    public void doTakePhoto()
    {
        if (inProcessingPhoto)
        {
            return;
        }
        inProcessingPhoto = true;
        StartCoroutine(generateTexture());
    }

    IEnumerator generateTexture()
    {
        // The pixels are read only after waiting for the end of the frame, once rendering has
        // finished.
        yield return new WaitForEndOfFrame();

        Texture2D tex = null;
        doPhotoRectClip(ref tex);
        if (tex != null)
        {
            byte[] bytes = tex.EncodeToPNG();
            // The texture is destroyed right after encoding; only the PNG bytes are kept.
            Destroy(tex);
            string photoFileName = writeByteToFile(bytes, GlobalSettings.ShareTempPath());
            if (triggerShareAfterPhoto)
            {
                // trigger share photo
                PlatformHelper.OnImageShare(photoFileName);
            }
        }
        inProcessingPhoto = false;
    }

    string writeByteToFile(byte[] bytes, string folderPath)
    {
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        DateTime pDate = DateTime.Now;
        // The name is built from the current date and time, down to milliseconds, with no zero
        // padding.
        string fileName = string.Format(GlobalSettings.SEP + "Img_{0}{1}{2}{3}{4}{5}{6}" + GlobalSettings.PHOTO_POST_FIX, pDate.Year, pDate.Month, pDate.Day, pDate.Hour, pDate.Minute, pDate.Second, pDate.Millisecond);
        string fullFileName = folderPath + fileName;

        // An existing file with that name is left untouched, and its path is still returned.
        if (!File.Exists(fullFileName))
        {
            File.WriteAllBytes(fullFileName, bytes);
        }
        return fullFileName;
    }


    void doPhotoRectClip(ref Texture2D tex)
    {
        // If any corner is missing, tex stays null and generateTexture writes and shares nothing.
        if (tLT != null && tRT != null && tLB != null && tRB != null)
        {
            // do caculate ******************** 

            // compute Left
            float left_L = Mathf.Min(tLT.position.x, tLB.position.x);
            float right_L = Mathf.Min(tRT.position.x, tRB.position.x);
            // Together, these minimum and maximum steps give the smallest and largest x and y of
            // all four corners, that is, their bounding box, which is then used as screen pixels.
            screenLbPos.x = Mathf.Min(left_L, right_L);
            // compute Bottom
            float bottom_B = Mathf.Min(tLT.position.y, tLB.position.y);
            float top_B = Mathf.Min(tRT.position.y, tRB.position.y);
            screenLbPos.y = Mathf.Min(bottom_B, top_B);

            // compute Right
            float left_R = Mathf.Max(tLT.position.x, tLB.position.x);
            float right_R = Mathf.Max(tRT.position.x, tRB.position.x);
            screenRtPos.x = Mathf.Max(left_R, right_R);
            // compute Top
            float bottom_T = Mathf.Max(tLT.position.y, tLB.position.y);
            float top_T = Mathf.Max(tRT.position.y, tRB.position.y);
            screenRtPos.y = Mathf.Max(bottom_T, top_T);
            //********************

            screenLbPos.x = Mathf.Clamp(screenLbPos.x, 0, Screen.width);
            screenLbPos.y = Mathf.Clamp(screenLbPos.y, 0, Screen.height);

            screenRtPos.x = Mathf.Clamp(screenRtPos.x, 0, Screen.width);
            screenRtPos.y = Mathf.Clamp(screenRtPos.y, 0, Screen.height);

            Rect rect = new Rect(new Vector2(screenLbPos.x, screenLbPos.y), new Vector2(screenRtPos.x - screenLbPos.x, screenRtPos.y - screenLbPos.y));
            // The box must be larger than minSizeRequire on both sides (250 by 250 by default). A
            // 300 by 200 box fails this check, and the whole screen is captured instead.
            if (screenRtPos.x - screenLbPos.x > minSizeRequire.x && screenRtPos.y - screenLbPos.y > minSizeRequire.y)
            {
                tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
                tex.ReadPixels(rect, 0, 0, false);
            }
            else
            {
                tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
                tex.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0, false);
            }
            return;
        }

        
    }

}
