/*
 * Passes a message straight to the engine log.
 */
using UnityEngine;

public static class DebugUtils
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
