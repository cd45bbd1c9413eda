using System.Collections.Generic;
using UnityEngine;

// The game's pictures by resource path, loaded once. A picture that is missing is a blank 64x64 texture named after its path.
public static class WebPTexturesCache
{
    private static Dictionary<string, Texture> s_textures = new Dictionary<string, Texture>();

    public static Texture GetTextureEx(string path)
    {
        Texture texture;
        if (s_textures.TryGetValue(path, out texture) && texture != null)
        {
            return texture;
        }
        texture = Resources.Load(path) as Texture;
        if (texture == null)
        {
            texture = new Texture2D(64, 64);
            texture.name = path;
        }
        s_textures[path] = texture;
        return texture;
    }

    public static void CleanupCache()
    {
        s_textures.Clear();
    }
}
