/*
 * Runs the finish step once, calls any finish callback, then loads the loading level.
 */
using UnityEngine;

public class LogoScreenEx : LogoScreen
{
	protected override void Finish(MouseResponder mrsp = null)
	{
		if (m_finishing)
		{
			return;
		}
		
		m_finishing = true;
		
		if (m_onFinish != null)
		{
			m_onFinish();
		}
		
		App.LoadLevelWithoutAnim("loading");
	}
}
