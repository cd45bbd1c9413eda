using UnityEngine;

// A panel of which the game has one at a time (it sets s_instance in its Awake); the statics act on that one.
public class GenericPanel<T> : GameElement where T : GenericPanel<T>
{
    public static T s_instance = null;

    public static T instance
    {
        get { return s_instance; }
    }

    public static new bool visible
    {
        get { return s_instance != null && ((GameElement)s_instance).visible; }
    }

    public static new void Show()
    {
        if (s_instance != null)
        {
            s_instance.ShowThis();
        }
    }

    public static new void Hide()
    {
        if (s_instance != null)
        {
            s_instance.HideThis();
        }
    }

    public virtual void ShowThis()
    {
        base.Show();
    }

    public virtual void HideThis()
    {
        base.Hide();
    }
}
