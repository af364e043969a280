/*
 * Passes the camera's next rendered frame to a one-shot callback, then copies the frame to the
 * output unchanged.
 */
using UnityEngine;

public class PhotoCamAssist : MonoBehaviour
{

    public delegate void NextRenderImageCallback(RenderTexture tex);

    public NextRenderImageCallback nextRenderImg;

    RenderTexture tempTexture;

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (nextRenderImg != null)
        {
            nextRenderImg(src);
            // Cleared after one call, so a caller must set nextRenderImg again for every frame it
            // wants.
            nextRenderImg = null;
        }
        Graphics.Blit(src, dest);
    }
}
