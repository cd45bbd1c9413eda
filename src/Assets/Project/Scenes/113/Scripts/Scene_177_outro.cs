/*
 * Outro screen that marks the game complete, unlocks movie 9, plays the outro sound and movie, and
 * loads the main menu when the movie finishes.
 */
using UnityEngine;

public class Scene_177_outro : Screen
{
    public override void Awake()
    {
        base.Awake();

        GameState.Set("COLLECTORS_GAME_HAS_COMPLETE", true);
        GameState.Set("movie_unlock_" + 9, true);
        IngamePanel.Hide();
        PlaySound("113/outro_ce");
        var movie = PlayMovie("113_outro_ce", 32, movieAlpha: 32);
        movie.onFinish = () =>
        {
            IngamePanel.Hide();
            App.LoadLevel("main_menu");
        };
    }
}
