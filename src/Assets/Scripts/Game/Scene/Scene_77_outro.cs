/*
 * Sets the completion and movie-unlock flags and hides the in-game panel. Then it plays the outro
 * movie with subtitles, music and voice, and loads main_menu when the movie finishes.
 */
using System;
using UnityEngine;

[Serializable]
public class Scene_77_outro : Screen {
    
    public override void Awake ()
    {
        base.Awake ();
		GameState.Set("STANDART_GAME_HAS_COMPLETE", true);
        IngamePanel.Hide();
        GameState.Set("movie_unlock_" + 7, true);
        
        Movie movie = PlayMovie("outro", 104, "outro.srt");
		PlaySound("35/outro", false);
        PlayVoice("35/outro_voice");
        
        movie.onFinish = delegate() {
            IngamePanel.Hide();
            App.LoadLevel("main_menu");
        };
    }
}
