/*
 * Moves a rect down at speed units per second. Once it passes below minYOffset, it jumps back to
 * maxYOffset, so it loops.
 */
using UnityEngine;

public class UIScanBarRolling : MonoBehaviour {
    public RectTransform rectTrans;
    public float maxYOffset = 100.0f;
    public float minYOffset = -100.0f;
    public float speed = 50.0f;

    void Update()
    {
        Vector2 pos = rectTrans.anchoredPosition;
        pos.y -= speed * Time.deltaTime;
        if (pos.y < minYOffset)
        {
            pos.y = maxYOffset;
        }
        rectTrans.anchoredPosition = pos;
    }
}
