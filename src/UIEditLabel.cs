/*
 * A labelled bar that shows editable text, an image, or both, and reports text edits or image
 * clicks through a callback. setBarContent fills the bar and makes it editable only when a
 * callback is given. onContentEditFinished and onClickContentImage are the entry points for UI
 * events. setPortrait replaces the image sprite with a texture loaded by a coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class UIEditLabel : MonoBehaviour {
    public enum EditType
    {
        Unknown = 0,
        Text,
        Image,
    }

    public delegate void OnClickEditableBar(UIEditLabel labelBar);

    [Header("UI Set")]
    public Text m_Title;
    public InputField m_ContentText;
    public Image m_ContentImage;
    public Image m_EditDenote;

    /// <summary>
    /// Holds the typeCode passed to setBarContent.
    /// </summary>
    public int idNum { get; private set; }
    public EditType m_EditType { get; private set; }
    public int m_ContentType { get; private set; }
    public bool m_Editable { get; private set; }

    private string defaultContentText;
    private OnClickEditableBar onClickCallback;

    // the portrait data type is a url, and the url is a pic file uri
    // we need fulfill the image content with download the pic and
    // generate a Sprite instance
    public void setPortrait(string param)
    {
        StartCoroutine(wwwLoadPortrait(param, true));
    }

    private IEnumerator wwwLoadPortrait(string portraitUrl, bool local = false)
    {
        string wwwUrl = null;
        // A cached URL for the path is used as is. Otherwise, a local path is turned into a load
        // path through GlobalSettings.
        bool hasCache = GlobalSettings.getHashCacheWWWUrl(portraitUrl, ref wwwUrl);
        if (!hasCache)
        {
            wwwUrl = local ? GlobalSettings.getWWWLocalLoadPath(portraitUrl) : portraitUrl;
        }
        WWW www = new WWW(wwwUrl);
        yield return www;

        // On a load error, the old sprite stays.
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.texture;
            // Reuses the pivot of the current sprite, so m_ContentImage must already have a sprite
            // before a portrait loads.
            Sprite spriteTexture = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), m_ContentImage.sprite.pivot);
            m_ContentImage.sprite = spriteTexture;
        }

        www.Dispose();
    }

    public void setBarContent(int typeCode, string title, string content, Sprite contentImage, OnClickEditableBar cb)
    {
        idNum = typeCode;
        m_Title.text = title;

        // 先设定是否是文本类型的
        if (!string.IsNullOrEmpty(content))
        {
            m_EditType = EditType.Text;
            // The initial text is kept so that an emptied field can be restored.
            defaultContentText = m_ContentText.text = content;
            m_ContentText.gameObject.SetActive(true);
        }
        else
        {
            m_ContentText.gameObject.SetActive(false);
        }

        // 再设定是否是图片类型的
        if (contentImage != null)
        {
            m_EditType = EditType.Image;
            m_ContentImage.sprite = contentImage;
            m_ContentImage.gameObject.SetActive(true);
        }
        else
        {
            m_ContentImage.gameObject.SetActive(false);
        }

        // 由于类内部已经对发中图片的改变做了一次同步，这个地方只要检查外部回调是否是空
        // 如果有则传入，同时做好标记
        // 如果没有则什么都不做，同时隐藏编辑框和铅笔，等待
        onClickCallback = cb;
        if (onClickCallback == null)
        {
            m_ContentText.interactable = false;
            m_EditDenote.enabled = false;
        }
        else
        {
            m_ContentText.interactable = true;
            m_EditDenote.enabled = true;
        }
    }

    public void onContentEditFinished()
    {
        // 调用回调，抛出待更新信息
        if (string.IsNullOrEmpty(m_ContentText.text))
        {
            m_ContentText.text = defaultContentText;
        }
        else
        {
            onClickCallback(this);
        }
    }

    public void onClickContentImage()
    {
        // 只做图片的击发回调（未来可以扩充为图片的编辑处理）
        onClickCallback(this);
    }
}
