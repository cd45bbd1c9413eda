/*
 * Plays the intro movie with subtitles, sound and voice and unlocks movie 1; when the movie
 * finishes, it stops both audio tracks and loads level "01_room".
 */
using UnityEngine;

public class Scene_00_intro : Screen
{
	public Scene_00_intro() : base()
	{
	}

	public override void Awake ()
	{
		base.Awake ();

		IngamePanel.Hide ();

		GameState.Set ("movie_unlock_" + 1,true);

		var m = PlayMovie( "00_intro" , 120f ,"00_intro.srt");
		PlaySound( "00/intro_sfx" );
		PlayVoice( "00/intro_voice" );

		m.onFinish = ()=>{
			StopSound( "00/intro_sfx");
			StopVoice( "00/intro_voice" );
			LOG.Log("finish");
			IngamePanel.Hide ();	
			
			App.LoadLevel("01_room");	
		};


	}
}
