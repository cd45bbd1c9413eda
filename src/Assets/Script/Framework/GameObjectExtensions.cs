/*
 * Helpers that fetch a component, adding it when it is absent, and that find a child object by
 * name.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    // the object's component T, added when it has none
    public static T GetComponent<T>(GameObject obj) where T : Component
    {
        // This is not an extension method (no this parameter), so it is called as
        // GameObjectExtensions.GetComponent<T>(obj).
        T component = obj.GetComponent<T>();
        if (component == null)
        {
            component = obj.AddComponent<T>();
        }
        return component;
    }

    // the child of that name (searched at any depth if deep)
    public static GameObject GetChild(this Component component, string name, bool deep = false)
    {
        Transform parent = component.transform;
        for (int i = 0; i < parent.childCount; ++i)
        {
            if (parent.GetChild(i).name == name)
            {
                return parent.GetChild(i).gameObject;
            }
        }
        // All direct children are checked before going deeper. After that, each child's subtree is
        // searched in order, and the first match in the first subtree that has one is returned.
        if (deep)
        {
            for (int i = 0; i < parent.childCount; ++i)
            {
                GameObject found = GetChild(parent.GetChild(i), name, true);
                if (found != null)
                {
                    return found;
                }
            }
        }
        return null;
    }
}
