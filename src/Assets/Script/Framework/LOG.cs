/*
 * Passes the message unchanged to Unity's Debug.Log console output.
 */
using UnityEngine;

public static class LOG
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
