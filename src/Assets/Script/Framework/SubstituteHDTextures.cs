using UnityEngine;

// On HD devices the pictures come from "hd/<path>" instead of "<path>".
public static class SubstituteHDTextures
{
    public const string HD_FOLDER = "hd/";

    public static Texture ResourcesLoad(string path)
    {
        return WebPTexturesCache.GetTextureEx(App.isHD ? HD_FOLDER + path : path);
    }

    // gives the sprites under root their HD pictures
    public static void SubstituteIfHDDevice(MonoBehaviour root)
    {
        if (!App.isHD)
        {
            return;
        }
        foreach (Sprite sprite in root.GetComponentsInChildren<Sprite>(true))
        {
            if (sprite.texture != null && !sprite.texture.name.StartsWith(HD_FOLDER))
            {
                sprite.texture = ResourcesLoad(sprite.texture.name);
            }
        }
    }
}
