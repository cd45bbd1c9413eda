/*
 * Shows publisher splash images before the game. Start either picks a fixed texture for two
 * publishers or fills a texture queue from splash files and shows the first. Each Finish call then
 * shows the next queued image and restarts the end timer, passing to the base finish once the
 * queue is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Actions;
using UnityEngine;

public class PublisherLogoScreen : LogoScreen
{
	[SerializeField]
	private Texture m_cyderixLogo;

	[SerializeField]
	private Texture m_1CLogo;

	private Queue<Texture> m_logoTextures = new Queue<Texture>();

	public override void Awake()
	{
		// Only ElsaVik skips the base setup; its 4 second duration matches the fade sequence
		// below: 1 s in, 2 s hold, 1 s out.
		if (App.PUBLISHER != App.Publisher.ElsaVik)
		{
			base.Awake();
			return;
		}
		m_duration = 4f;
		InitTimer();
	}

	public override void Start()
	{
		base.Start();
		// A logo wider than the view is resized to the view, then shifted by half the leftover
		// screen space so it stays centred.
		if (m_logo.width > UI.viewSize.x)
		{
			m_logo.size = new Vector2(UI.viewSize.x, UI.viewSize.y);
			m_logo.x += (App.ScreenWidth - m_logo.width) / 2f;
			m_logo.y += (App.ScreenHeight - m_logo.height) / 2f;
		}
		switch (App.PUBLISHER)
		{
		case App.Publisher.CYDERIX:
			m_logo.texture = m_cyderixLogo;
			return;
		case App.Publisher.C1:
			m_logo.texture = m_1CLogo;
			return;
		}
		// Ends the screen at once when no splash image was reported as loaded.
		if (!PrepareLogoInfo())
		{
			Finish();
		}
		else
		{
			ShowSplashTexturesBySpecialWay();
		}
	}

	private void ShowSplashTexturesBySpecialWay()
	{
		m_logo.texture = m_logoTextures.Dequeue();
		if (App.PUBLISHER == App.Publisher.ElsaVik)
		{
			m_logo.opacity = 0f;
			m_logo.RunAction(Sequence.Create(Actions.FadeIn.Create(1f), Nop.Create(2f), Actions.FadeOut.Create(1f)));
		}
	}

	protected override void Finish(MouseResponder mrsp = null)
	{
		if (!m_finishing)
		{
			if (m_logoTextures.Count > 0)
			{
				ShowSplashTexturesBySpecialWay();
				// An existing timer has its remaining time reset, so each image gets the full
				// duration.
				if (m_endTimer == null)
				{
					InitTimer();
				}
				else
				{
					m_endTimer.timeToFire = m_duration;
				}
			}
			else
			{
				base.Finish(mrsp);
			}
		}
	}

	private bool PrepareLogoInfo()
	{
		string pathInBuild = App.GetPathInBuild("splash.ini");
		if (App.PUBLISHER == App.Publisher.ElsaVik)
		{
			// The single | evaluates both calls, so the second file is still tried after the first
			// loads; the result is true if either exists.
			return TryToLoadSplashForElsaVik("fsdata/splash1.jpg") | TryToLoadSplashForElsaVik("fsdata/splash2.jpg");
		}
		if (File.Exists(pathInBuild))
		{
			StringTable stringTable = new StringTable();
			try
			{
				stringTable.Load(pathInBuild);
			}
			catch (Exception ex)
			{
				Debug.LogError("error parsing splash.ini");
				Debug.LogError(ex);
			}
			string empty = string.Empty;
			empty = Application.dataPath + "/extra_data/screenbranding/";
			foreach (string current in stringTable.keys)
			{
				// Only keys starting with "logo" name image files, resolved under the
				// screenbranding folder.
				if (current.IndexOf("logo") != 0)
				{
					continue;
				}
				string path = stringTable[current];
				string text = Path.Combine(empty, path);
				if (File.Exists(text))
				{
					Texture2D texture2D = new Texture2D(App.ScreenWidth, App.ScreenHeight);
					FileStream fileStream = File.Open(text, FileMode.Open);
					BinaryReader binaryReader = new BinaryReader(fileStream);
					texture2D.LoadImage(binaryReader.ReadBytes((int)fileStream.Length));
					m_logoTextures.Enqueue(texture2D);
					binaryReader.Close();
					fileStream.Close();
				}
			}
		}
		return false;
	}

	private bool TryToLoadSplashForElsaVik(string localPath)
	{
		if (File.Exists(App.GetPathInBuild(localPath)))
		{
			Texture2D texture2D = new Texture2D(App.ScreenWidth, App.ScreenHeight);
			FileStream fileStream = File.Open(App.GetPathInBuild(localPath), FileMode.Open);
			BinaryReader binaryReader = new BinaryReader(fileStream);
			texture2D.LoadImage(binaryReader.ReadBytes((int)fileStream.Length));
			m_logoTextures.Enqueue(texture2D);
			binaryReader.Close();
			fileStream.Close();
			return true;
		}
		return false;
	}
}
