// Part of the stand-in for the Unity engine: the UnityEngine.UI namespace, which one script names without using anything of it.
namespace UnityEngine.UI
{
    internal static class Placeholder
    {
    }
}
