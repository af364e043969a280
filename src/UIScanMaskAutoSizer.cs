/*
 * Holds inspector references to four edge mask rects and a center scan image, with no behaviour of
 * its own.
 */
using UnityEngine;

public class UIScanMaskAutoSizer : MonoBehaviour {
    public RectTransform topMask;
    public RectTransform btmMask;
    public RectTransform leftMask;
    public RectTransform rightMask;
    [Space(10)]
    public RectTransform centerScanImg;

    void Start()
    {

    }
}
