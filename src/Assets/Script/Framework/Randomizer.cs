using System;
using System.Collections.Generic;

public static class Randomizer
{
    public static bool Bool()
    {
        return UnityEngine.Random.value < 0.5f;
    }

    // from min to max, both included
    public static int Int(int min, int max)
    {
        return UnityEngine.Random.Range(min, max + 1);
    }

    public static float Float(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static T Select<T>(IList<T> items)
    {
        return items[UnityEngine.Random.Range(0, items.Count)];
    }

    // one of the items that pass the filter (of all items if none does)
    public static T Select<T>(IList<T> items, Func<T, bool> filter)
    {
        List<T> passed = new List<T>();
        foreach (T item in items)
        {
            if (filter(item))
            {
                passed.Add(item);
            }
        }
        return passed.Count > 0 ? Select(passed) : Select(items);
    }
}
