/*
 * Fits its RectTransform's anchors to the screen's safe area once, in Start.
 */
using UnityEngine;

public class SetPanelBounds : MonoBehaviour
{
    RectTransform panel;


    public static Rect GetSafeArea()
    {
        float x = Screen.safeArea.x;
        float y = Screen.safeArea.y;
        float width = Screen.safeArea.width;
        float height = Screen.safeArea.height;
        return new Rect(x, y, width, height);
    }

    void Start()
    {
        panel = GetComponent<RectTransform>();

        Rect safeArea = GetSafeArea();

        ApplySafeArea(safeArea);
    }

    void ApplySafeArea(Rect area)
    {
        // Pixels become 0 to 1 anchor fractions, e.g. on a 1080×2340 screen a safe area at y 80
        // with height 2200 gives anchor y from 80/2340 ≈ 0.034 to 2280/2340 ≈ 0.974.
        Vector2 anchorMin = area.position;
        Vector2 anchorMax = area.position + area.size;
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;
        panel.anchorMin = anchorMin;
        panel.anchorMax = anchorMax;
    }

    public static float GetSafeAreaX()
    {
        Rect safeArea = GetSafeArea();

        return safeArea.x;
    }
}
