/*
 * Plays the intro movie with subtitles from the same name plus ".srt", starts a non-looping sound
 * beside it and sets an unlock flag in Awake. The movie's finish callback stops that sound, hides
 * the in-game panel and loads 101_armor.
 */
using System;
using UnityEngine;

[Serializable]
public class Scene_100_intro_ce : Screen {
    
    const string M_INTRO = "100_intro_ce";
    const float MT_INTRO = 33;
    const string SRT_SUFFIX = ".srt";
    const string LVL_CE_FIRST = "101_armor";
	const string MS_OUTRO = "100/intro_ce";
    
    public override void Awake ()
    {
        base.Awake ();
        IngamePanel.Hide();
        GameState.Set("movie_unlock_" + 8, true);
        
		
		PlaySound(MS_OUTRO, false);

        Movie movie = PlayMovie(M_INTRO, MT_INTRO, "100_intro_ce" + SRT_SUFFIX);

        movie.onFinish = delegate() {
			StopSound(MS_OUTRO);
            LOG.Log("ce_intro_finished");
            IngamePanel.Hide();
            App.LoadLevel(LVL_CE_FIRST);
        };
    }
}
