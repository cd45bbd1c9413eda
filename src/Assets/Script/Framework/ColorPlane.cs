using UnityEngine;

// A plain rectangle of one colour (white until told otherwise): fades, margins, click catchers.
public class ColorPlane : SpriteBase
{
    public static ColorPlane Create(string name, Vector2 size)
    {
        ColorPlane plane = new GameObject(name).AddComponent<ColorPlane>();
        plane.Init(size);
        return plane;
    }

    public void Init(Vector2 planeSize)
    {
        size = planeSize;
        material = new Material(Shader.Find(DEFAULT_SHADER));
    }
}
