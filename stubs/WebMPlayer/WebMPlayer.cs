// Stand-in for WebMPlayer, the game's WebM video player (a native decoder behind a small managed class), which is not
// to be had here. It decodes nothing and gives one blank frame as its texture. Once played, its clock runs as the game
// updates it (update(dt), or set_time to follow the movie's sound) until the movie's length has passed. There is no file
// to learn the length from, so it is a fixed few seconds; the game's movie (StandaloneWebMMovie) ends itself after the
// duration its caller gives, whatever the player does.
// Compiled into Assembly-CSharp (see src/Assembly-CSharp.csproj), as the game's plugin class would be.
using UnityEngine;

public class WebMPlayer
{
    public const float DEFAULT_LENGTH = 5;

    Texture2D m_texture;
    bool m_playing;
    float m_time;

    public Texture2D texture
    {
        get { return m_texture; }
    }

    public void create(string path)
    {
        m_texture = new Texture2D(64, 64);
        m_texture.name = path;
        m_time = 0;
        m_playing = false;
    }

    public void play()
    {
        m_playing = true;
    }

    public bool is_playing()
    {
        return m_playing && m_time < DEFAULT_LENGTH;
    }

    public void update(float dt)
    {
        m_time += dt;
    }

    public void set_time(float time)
    {
        m_time = time;
    }

    public void destroy()
    {
        m_playing = false;
        m_texture = null;
    }
}
