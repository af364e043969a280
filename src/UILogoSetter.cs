/*
 * Requests a school logo on Awake and shows it once downloaded, with its size fitted to the
 * texture's aspect ratio. The logo is scaled by 1.2 in portrait orientations.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILogoSetter : MonoBehaviour {
    public Image m_LogoImage;
    public RectTransform m_LogoTrans;

    public int m_RectSizeLimit = 128;       // in pixel

    private ScreenOrientation mPrevOrientation;
    
    public void Awake()
    {
        m_LogoImage.enabled = false;
        StickmenNetwork.Instance.RequestDownloadSchoolLogoFile(this.setLogo);
    }

    public void setLogo(Texture2D tex)
    {
        if (tex == null) return;
        Sprite logoSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.0f, 0.0f));
        m_LogoImage.sprite = logoSprite;

        Vector2 sizeDelta = m_LogoTrans.sizeDelta;

        // 按比例调整Logo大小
        float logoRatio = (float)tex.height / (float)tex.width;
        if (logoRatio > 1f)
        {
            sizeDelta.x /= logoRatio;
        }
        else
        {
            sizeDelta.y *= logoRatio;
        }
                
        m_LogoTrans.sizeDelta = sizeDelta;
        m_LogoImage.enabled = true;
        
    }

    void Update()
    {
        // Reacts only to a change, so the scale is written once per orientation switch.
        if (mPrevOrientation != Screen.orientation)
        {
            mPrevOrientation = Screen.orientation;
            float logoScale = (mPrevOrientation == ScreenOrientation.Portrait || mPrevOrientation == ScreenOrientation.PortraitUpsideDown) ? 1.2f : 1.0f;
            m_LogoTrans.localScale = new Vector3(logoScale, logoScale, logoScale);
        }
    }
}
