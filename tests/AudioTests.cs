/*
 * Checks AudioSystem and AudioItem by writing WAV clips of chosen lengths into a temporary data
 * folder, then playing them as music, internoise, sounds or voices while the engine host steps
 * time. The constructor resets the host with that folder and a save folder inside it. It then
 * unmutes and sets all four volumes to 1, because these are static settings of AudioSystem that a
 * test may have changed. Names given to the play calls are found under Resources/music,
 * Resources/sounds or Resources/voices, as each test's Clip paths show.
 */
using System.IO;
using UnityEngine;
using Xunit;

// AudioSystem and AudioItem: music and internoise switching, sounds ending after their clip, volumes and mute.
public class AudioTests
{
    /// <summary>
    /// A random folder per test instance, so clips written by one test are not found by another.
    /// </summary>
    private readonly string m_data = Path.Combine(Path.GetTempPath(), "rules-audio-" + Path.GetRandomFileName());

    public AudioTests()
    {
        EngineHost.Reset(m_data, Path.Combine(m_data, "save"));
        AudioSystem.UnMute();
        AudioSystem.MusicVolume = AudioSystem.SoundVolume = AudioSystem.InternoiseVolume = AudioSystem.VoiceVolume = 1f;
    }

    // a silent 8-bit mono WAV of that length under Resources/<path>.wav
    private void Clip(string path, float seconds)
    {
        // 8000 samples a second at one byte each, so size is the number of data bytes: 0.5 s gives
        // 4000.
        int size = (int)(8000 * seconds);
        string file = Path.Combine(m_data, "Resources", path + ".wav");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        using (BinaryWriter w = new BinaryWriter(File.Create(file)))
        {
            // Standard RIFF/WAVE layout. The chunk size 36 + size counts everything after its own
            // 8 bytes: "WAVE", the 24-byte fmt part and the 8-byte data header, then the data.
            w.Write("RIFF".ToCharArray()); w.Write(36 + size); w.Write("WAVEfmt ".ToCharArray());
            // The fmt fields in order are length 16, PCM format 1, one channel, 8000 samples a
            // second, 8000 bytes a second, 1 byte per frame and 8 bits per sample.
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write("data".ToCharArray()); w.Write(size); w.Write(new byte[size]);
        }
    }

    [Fact]
    public void MusicAndInternoiseGoOnUnderTheSameNameAndSwitchUnderAnother()
    {
        Clip("music/turma_a", 2f);
        Clip("music/les_a", 2f);
        Clip("sounds/12/wind_a", 1f);
        AudioSystem.PlayMusic("turma_a");
        AudioSystem.PlayInternoise("12/wind_a");
        EngineHost.Run(2.5f);       // both loop past their length
        AudioItem turma = AudioSystem.Instance.currentMusic;
        AudioItem wind = AudioSystem.Instance.currentInternoise;
        Assert.True(turma.IsPlaying && wind.IsPlaying);

        AudioSystem.PlayMusic("turma_a");       // the next location has the same music: no restart
        Assert.Same(turma, AudioSystem.Instance.currentMusic);
        // 2.5 s into a 2 s looping clip the time is about 0.5, so more than 0.4 shows the music
        // went on rather than restarting.
        Assert.True(turma.CurrentTime > 0.4f);

        // A different name stops the old music and makes a new current item.
        AudioSystem.PlayMusic("les_a");
        Assert.False(turma.IsPlaying);
        Assert.Equal("les_a", AudioSystem.Instance.currentMusic.name);
        Assert.Same(wind, AudioSystem.Instance.currentInternoise);      // music does not touch internoise

        AudioSystem.StopInternoise();
        AudioSystem.StopMusic();
        Assert.False(wind.IsPlaying);
        Assert.Null(AudioSystem.Instance.currentMusic);
        // After both stops, no AudioSource on the AudioSystem object is playing.
        Assert.DoesNotContain(AudioSystem.Instance.GetComponents<AudioSource>(), s => s.isPlaying);
    }

    [Fact]
    public void ASoundCallsOnFinishOnceAfterItsClipAndAMissingClipAtTheNextFrame()
    {
        Clip("sounds/17/move_page_a", 0.5f);
        int finished = 0, missingFinished = 0;
        AudioItem sound = AudioSystem.PlaySound("17/move_page_a");
        sound.onFinish += item => finished++;
        // The looped sound would add 100 to finished if it ever finished, so a count of exactly 1
        // tells it apart from the one-shot sound.
        AudioItem loop = AudioSystem.PlaySound("17/move_page_a", true);
        loop.onFinish += item => finished += 100;
        AudioSystem.PlaySound("17/not_shipped").onFinish += item => missingFinished++;

        // A name with no clip still gives an item, and its onFinish runs at the first step.
        EngineHost.Step(0.1f);
        Assert.Equal(1, missingFinished);
        // 0.4 s into the 0.5 s clip the sound still plays. By 1.4 s it has ended and finished
        // once, while the loop plays on.
        EngineHost.Run(0.3f, 0.1f);
        Assert.Equal(0, finished);
        Assert.True(sound.IsPlaying);
        EngineHost.Run(1f, 0.1f);
        Assert.Equal(1, finished);
        Assert.False(sound.IsPlaying);
        Assert.True(loop.IsPlaying);
        Assert.Equal(1, missingFinished);
    }

    [Fact]
    public void SoundsOfADestroyedHostStopWithoutFinishing()
    {
        Clip("voices/dog_says_a", 1f);
        GameObject screen = new GameObject("scene_34_uncle_room");
        AudioHost host = new AudioHost(screen);
        bool finished = false;
        AudioItem voice = host.PlayVoice("dog_says_a");
        voice.onFinish += item => finished = true;
        EngineHost.Step(0.1f);

        // Destroying the screen stops the voice without calling onFinish, although its 1 s clip
        // would have ended within the 2 s run.
        Object.Destroy(screen);
        EngineHost.Run(2f, 0.1f);
        Assert.False(voice.IsPlaying);
        Assert.False(finished);
    }

    [Fact]
    public void MuteSilencesWhatPlaysAndUnMuteGivesBackTheVolumesOfEachKind()
    {
        Clip("music/episode_3_a", 5f);
        Clip("sounds/burning_a", 5f);
        // A source's volume is its item's volume times the volume of its kind: music 1 × 0.5,
        // sound 0.5 × 1.
        AudioSystem.MusicVolume = 0.5f;
        AudioSystem.PlayMusic("episode_3_a");
        AudioItem burning = AudioSystem.PlaySound("burning_a");
        burning.volume = 0.5f;
        AudioSource[] sources = AudioSystem.Instance.GetComponents<AudioSource>();
        AudioSource music = System.Array.Find(sources, s => s.clip.name == "episode_3_a");
        AudioSource sound = System.Array.Find(sources, s => s.clip.name == "burning_a");
        Assert.Equal(0.5f, music.volume);
        Assert.Equal(0.5f, sound.volume);

        // While muted, both sources read 0 after the next step, even though SoundVolume changes
        // meanwhile.
        AudioSystem.Mute();
        AudioSystem.SoundVolume = 0.8f;     // the options screen while the window is away
        EngineHost.Step(0.1f);
        Assert.Equal(0f, music.volume);
        Assert.Equal(0f, sound.volume);

        // UnMute applies the current volumes at once: music 0.5, and sound 0.5 × 0.8 = 0.4. The
        // sound is compared to 5 decimals because the float product is not exactly 0.4.
        AudioSystem.UnMute();
        Assert.Equal(0.5f, music.volume);
        Assert.Equal(0.4f, sound.volume, 5);
    }
}
