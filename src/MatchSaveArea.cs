/*
 * Fits the attached RectTransform to the device safe area once at startup by turning its pixel
 * rectangle into normalized anchors.
 */
using UnityEngine;

public class MatchSaveArea : MonoBehaviour
{
    private RectTransform rectTransform;

    // Start is called before the first frame update
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        ResetAnchor();
    }

    private void ResetAnchor() {
        Rect safeArea = Screen.safeArea;
        Vector2 anchorMin = safeArea.position;
        Vector2 anchorMax = safeArea.position + safeArea.size;
        // Dividing by screen size gives 0–1 anchors; e.g. a 44-pixel bottom inset on a 2436-tall
        // screen gives anchorMin.y ≈ 0.018.
        anchorMin.x /= Screen.width;
        anchorMax.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.y /= Screen.height;
        rectTransform.anchorMin = anchorMin;
        rectTransform.anchorMax = anchorMax;
    }
}
