using UnityEngine;

// The view: the game's picture is App.ScreenWidth x App.ScreenHeight units (1 unit = 1 pixel of it),
// of which viewSize is shown (centred) on narrow screens.
public static class UI
{
    private static Point s_viewSize = new Point(1920, 1080);

    public static Point viewSize
    {
        get { return s_viewSize; }
        set { s_viewSize = value; }
    }

    public static bool wide = true;

    // weaker machines would get lighter pictures; this one draws nothing
    public static bool needOptimizeGraphics = false;

    public static float leftSide
    {
        get { return (App.ScreenWidth - s_viewSize.x) / 2f; }
    }

    public static float rightSide
    {
        get { return leftSide + s_viewSize.x; }
    }

    public static float pixelPerUnit
    {
        get { return 1; }
    }

    // screen pixels to view units
    public static float screenToUI
    {
        get { return (float)App.ScreenWidth / UnityEngine.Screen.width; }
    }

    // what carries the game's camera
    public static Component current
    {
        get { return App.instance; }
    }
}
