/*
 * Builds a composition sprite with an Animator on the same object. Create adds the Animator first
 * and sets both it and the sprite to manual update, so they only advance when something else
 * drives them.
 */
using UnityEngine;

// A sprite that is part of a composition: its Animator holds its key frames.
public class CompositionElement : Sprite
{
    public static CompositionElement Create(string textureFileName, Vector2 size)
    {
        GameObject obj = new GameObject(textureFileName);
        obj.AddComponent<Animator>().manualUpdate = true;
        CompositionElement element = obj.AddComponent<CompositionElement>();
        element.manualUpdate = true;
        element.size = size;
        element.Init(null, WebPTexturesCache.GetTextureEx(textureFileName));
        return element;
    }

    public Animator animator
    {
        get
        {
            Animator result = GetComponent<Animator>();
            if (result == null)
            {
                // Reading animator adds the component when it is missing, so the property never
                // yields null.
                result = gameObject.AddComponent<Animator>();
            }
            return result;
        }
    }
}
