/*
 * Plain container for one robot errand: forward and return animations, the element that triggers
 * it, an optional scroll position and two callbacks.
 */
using System;

public class RobotTaskData
{
    public CompositionSequence animationForward
    {
        get;
        set;
    }
    
    public CompositionSequence animationReturn
    {
        get;
        set;
    }

    public GameElement trigger
    {
        get;
        set;
    }

    public Nullable<UnityEngine.Vector2> scrollPosition
    {
        get;
        set;
    }

    public Action onClick
    {
        get;
        set;
    }

    public Action onReturned
    {
        get;
        set;
    }
}
