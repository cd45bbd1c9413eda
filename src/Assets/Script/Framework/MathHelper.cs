/*
 * True when a and b differ by at most epsilon, the bound included.
 */
using UnityEngine;

public static class MathHelper
{
    public static bool IsSame(float a, float b, float epsilon)
    {
        return Mathf.Abs(a - b) <= epsilon;
    }
}
