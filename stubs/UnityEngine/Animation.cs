// Part of the stand-in for the Unity engine: legacy Animation keeps what is asked of it (there are no clips to sample).
namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class Animation : Behaviour
    {
        string m_playing;

        public WrapMode wrapMode { get; set; }
        public bool playAutomatically { get; set; } = true;

        public bool Play() { return Play(""); }
        public bool Play(string animation) { m_playing = animation; return true; }
        public bool Play(PlayMode mode) { return Play(""); }
        public bool IsPlaying(string name) { return m_playing == name; }
        public void Stop() { m_playing = null; }
        public void Rewind() { }     // no clip time is kept to rewind
    }
}
