/*
 * Runs a button's hover and press animations. Mouse entry sets a flag that DoUpdate turns into a
 * begin-select animation timed from the root's clock, which then chains into the selected loop.
 * Leaving restores the plain button, and pressing plays the pressed animation. When that animation
 * restarts, MustBeClosed becomes true for the owner to poll.
 */
using UnityEngine;

public class ZoomWindowAnim : GameElement
{
	[SerializeField] CompositionSequence m_animationRoot;
	[SerializeField] ActiveZone m_buttonZone;
	
	[SerializeField] CompositionSequence m_beginSelect;
	[SerializeField] CompositionSequence m_selected;
	[SerializeField] CompositionElement m_button;
	
	[SerializeField] CompositionSequence m_pressed;
	
	bool m_isButtonSelected = false;
	bool m_isButtonPressed = false;
	
	public override void Awake ()
	{
		base.Awake ();
		
		transform.parent = App.screenStack.Top().transform;

		m_beginSelect.Hide();
		m_selected.Hide();
		m_pressed.Hide();
		
		m_buttonZone.onMouseEnter += a => 
		{
			m_isButtonSelected = true;
		};
		
		m_buttonZone.onMouseLeave += a => 
		{
			m_button.Show();
			
			m_beginSelect.StopAndHide();
			m_selected.StopAndHide();
		};		
		
		m_buttonZone.onMouseDown += a => 
		{		
			m_beginSelect.StopAndHide();
			m_selected.StopAndHide();					
			m_pressed.ShowAndPlay();
		};
		
		m_beginSelect.onFinish += (a) => 
		{
			m_beginSelect.StopAndHide();
			
			m_selected.ShowAndPlay();
		};		
		
		m_pressed.onRestart += (a) =>
		{
			m_pressed.StopAndHide();
			m_isButtonPressed = true;
		};
		
	}
	
	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);
		
		// Acts only while the root is under 1 s; at 0.4 s, begin-select starts at 1.6 s.
		if (m_isButtonSelected && m_animationRoot.currentTime < 1f)
		{			
			m_isButtonSelected = false;
			
			m_beginSelect.animator.animationTime = 2f - m_animationRoot.currentTime;
		
			m_beginSelect.animator.m_lifeTimeEnd = m_beginSelect.animator.animationTime;
				
			m_beginSelect.ShowAndPlay();
			
			m_button.Hide();
		}
	}
	
	public bool MustBeClosed { get { return m_isButtonPressed; } }
}
