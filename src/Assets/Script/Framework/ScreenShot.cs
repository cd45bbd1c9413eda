using UnityEngine;

public static class ScreenShot
{
    // the game's camera renders the given layer into a new screen-sized texture
    public static Texture Make(RenderTextureFormat format, string layerName)
    {
        Camera camera = App.instance.camera;
        RenderTexture texture = new RenderTexture(UnityEngine.Screen.width, UnityEngine.Screen.height, 24, format);
        int mask = camera.cullingMask;
        camera.cullingMask = 1 << LayerMask.NameToLayer(layerName);
        camera.targetTexture = texture;
        camera.Render();
        camera.targetTexture = null;
        camera.cullingMask = mask;
        return texture;
    }
}
