using System.Collections.Generic;
using UnityEngine;

// On touch screens a first tap on a portal shows its cursor over it (userInfo "cursorShowed"); the next tap goes through.
public static class TouchScreenHint
{
    public const float CURSOR_Z = -900f;

    // the hint cursor stays above this y
    public static float minLowBound = 0;

    private static List<MouseResponder> s_portals = new List<MouseResponder>();
    private static List<GameObject> s_cursors = new List<GameObject>();

    public static void ShowNavigationCursor(MouseResponder portal)
    {
        GameObject original;
        if (!App.cursors.TryGetValue(portal.cursor, out original))
        {
            return;
        }
        GameObject cursor = (GameObject)Object.Instantiate(original);
        cursor.name = "navigation_cursor";
        cursor.transform.parent = portal.transform;
        Vector3 pos = portal.transform.position;
        cursor.transform.position = new Vector3(pos.x, Mathf.Max(pos.y, minLowBound), CURSOR_Z);
        Cursor sprite = cursor.GetComponent<Cursor>();
        sprite.Show();
        sprite.ignoreMouse = true;

        portal.userInfo["cursorShowed"] = true;
        s_portals.Add(portal);
        s_cursors.Add(cursor);
    }

    // the hint cursors over the portals of that screen go away
    public static void DestroyAllNavigationCursor(Screen screen)
    {
        for (int i = s_portals.Count - 1; i >= 0; --i)
        {
            MouseResponder portal = s_portals[i];
            if (portal == null || portal.transform.IsChildOf(screen.transform))
            {
                if (portal != null)
                {
                    portal.userInfo.Remove("cursorShowed");
                    Object.Destroy(s_cursors[i]);
                }
                s_portals.RemoveAt(i);
                s_cursors.RemoveAt(i);
            }
        }
    }
}
