/*
 * Head zoom: the brush clears rust and opens the pupil zone, and the pupil unlocks two eye-switch
 * zones. Each click on an eye fades in a random different eye layer. When both eyes show their
 * original layers, the mouth opens and the armor activator can be found. The zoom disables itself
 * once both the anchor and the activator have been found, whichever comes first, and Start
 * restores the open-mouth layout from GameState on later visits.
 */
using System;
using UnityEngine;

public class Scene_33_zoom_head : ZoomSceneWide
{
	private const string T_BRUSH			= "34_brush_for_rust";
	private const string T_PUPIL			= "31_pupil";
	private const string T_ACTIVATOR_ARMOR	= "33_activator_armor";
	private const string T_ANCHOR			= "33_anchor";

	private const string TIP_RUST = "33_zoom_head_click_on_rust";
	private const string TIP_EYE  = "33_zoom_head_click_on_eye_target_place";

	private const string GS_33_ZOOM_HEAD_MOUTH_OPENED = "33_zoom_head_mouth_opened";

	#region Sounds

	private const string S_APPLY_BRUSH	= "33/apply_brush";
	private const string S_OPEN_MOUTH	= "33/open_mouth";

	#endregion

	[SerializeField] private ActiveZone m_zoneApplyBrush;
	[SerializeField] private ActiveZone m_zoneApplyPupil;
	[SerializeField] private ActiveZone m_zoneFindActivatorArmor;
	[SerializeField] private ActiveZone m_zoneFindAnchor;
	[SerializeField] private ActiveZone m_zoneSwitchLeftEye;
	[SerializeField] private ActiveZone m_zoneSwitchRightEye;

	[SerializeField] private Sprite m_layerLeftEyeClose;
	[SerializeField] private Sprite m_layerActivator;
	[SerializeField] private Sprite m_layerAnchor;
	[SerializeField] private Sprite[] m_layerLeftEyes;
	[SerializeField] private Sprite[] m_layerRightEyes;
	[SerializeField] private Sprite m_layerLeftLightBlue;
	[SerializeField] private Sprite m_layerLeftOriginal;
	[SerializeField] private Sprite m_layerRightOriginal;
	
	[SerializeField] private CompositionSequence m_animBrush;
	[SerializeField] private CompositionSequence m_animMouth;

	/// <summary>
	/// Filled in Awake from the original eye sprites; CheckOriginal compares layer names against
	/// these.
	/// </summary>
	private string m_leftOriginalEye = string.Empty;
	private string m_rightOriginalEye = string.Empty;
	/// <summary>
	/// One match flag per eye. Each is only overwritten when that side is checked, so a match on
	/// one side persists while the other side is switched.
	/// </summary>
	private bool   m_flagRightComplete;
	private bool   m_flagLeftComplete;

	public override void Awake()
	{
		base.Awake();

		m_leftOriginalEye  = m_layerLeftOriginal.name;
		m_rightOriginalEye = m_layerRightOriginal.name;

		m_zoneApplyBrush.Show();
		m_zoneApplyPupil.Hide();
		m_zoneFindActivatorArmor.Hide();
		m_zoneFindAnchor.Show();

		m_animBrush.Stop();
		m_animMouth.Stop();

		m_zoneSwitchLeftEye.Hide();
		m_zoneSwitchRightEye.Hide();
	}

	public override void Start()
	{
		base.Start();

		GlobalHint.RegisterMiniQuestInfo(this.name, m_zoneSwitchRightEye.name, "33_eye_ready_to_hint", true);

		AddFindToolTask(T_ANCHOR, m_layerAnchor.gameObject, m_zoneFindAnchor);

		AddApplyToolTask(T_BRUSH, m_zoneApplyBrush, (Task task) => {
			m_zoneApplyBrush.Hide();
			
			if(!task.complete) {
				PlaySound(S_APPLY_BRUSH, false);
			
				m_zoneApplyPupil.Show();
				
				// Input is blocked until the brush animation ends, and the rust layer is hidden
				// then.
				m_inputBlocker.Show();
				
				m_animBrush.onFinish = (anim) => {
					m_inputBlocker.Hide();
					m_layerLeftEyeClose.Hide();
				};
				
				m_animBrush.Play();
			}
			else {
				m_animBrush.Hide();
				
				m_zoneApplyPupil.Show();
				
				m_layerLeftEyeClose.Hide();
			}
		}, TIP_RUST, false);

		AddApplyToolTask(T_PUPIL, m_zoneApplyPupil, (Task task) => {
			// This marks the left eye as matching, because m_layerLeftOriginal's name equals
			// m_leftOriginalEye. After the pupil is applied, only the right eye still needs to
			// reach its original, unless the left eye is switched away.
			CheckOriginal(m_layerLeftOriginal, false);

			m_zoneApplyPupil.Hide();

			if(!task.complete) {
				GameState.Set("33_eye_ready_to_hint", true);
				
				PlaySound("33/apply_eye", false);

				ShowTip("33_apply_eye");
				
				m_layerLeftLightBlue.Show();
				
				m_zoneSwitchLeftEye.Show();
				m_zoneSwitchRightEye.Show();
			}
			else {
				m_layerLeftLightBlue.Show();
				
				m_zoneSwitchLeftEye.Show();
				m_zoneSwitchRightEye.Show();
			}
		}, TIP_EYE, false);

		m_zoneSwitchLeftEye.cursor = Cursor.Type.HandAnimated;
		m_zoneSwitchLeftEye.onMouseClick += (a) => {
			m_zoneSwitchLeftEye.Hide();

			// The zone stays hidden while the eye changes; ChangeLayers shows it again 0.5 s later
			// unless that switch completed the puzzle.
			ChangeLayers(m_layerLeftEyes, false, m_zoneSwitchLeftEye.Show);
		}; 

		m_zoneSwitchRightEye.cursor = Cursor.Type.HandAnimated;
		m_zoneSwitchRightEye.onMouseClick += (a) =>  {
			m_zoneSwitchRightEye.Hide();

			ChangeLayers(m_layerRightEyes, true, m_zoneSwitchRightEye.Show);
		};

		AddFindToolTask(T_ACTIVATOR_ARMOR, m_layerActivator.gameObject, m_zoneFindActivatorArmor);

		// On return visits the solved state is rebuilt directly: both original eyes are fully
		// opaque, the other eye layers are hidden, and the switch zones are off.
		if(GameState.Has(GS_33_ZOOM_HEAD_MOUTH_OPENED)) {
			m_animMouth.Rewind();

			m_zoneFindActivatorArmor.Show();
			
			m_zoneSwitchLeftEye.Hide();
			m_zoneSwitchRightEye.Hide();
			
			foreach(var layer in m_layerLeftEyes) {
				layer.Hide();
			}
			
			foreach(var layer in m_layerRightEyes) {
				layer.Hide();
			}
			
			m_layerLeftOriginal.opacity = 1;
			m_layerLeftOriginal.Show();
			
			m_layerRightOriginal.opacity = 1;
			m_layerRightOriginal.Show();
		}
	}

	private void ChangeLayers(Sprite[] layers, bool isRight, Action OnChange = null) {
		PlaySoundMultiShot("33/change_eye");
		
		// Rerolls until it lands on a hidden layer, so the eye shown next always differs from the
		// current one.
		int n = Randomizer.Int(0, layers.Length -1);
		
		while(layers[n].visible)
			n = Randomizer.Int(0, layers.Length-1);

		// The timer lambda captures the OnChange parameter as a variable. Setting it to null
		// further down, after a match, stops the switch zone from being re-shown.
		AddTimer(0.5f, (t) => {
			if(OnChange != null)
				OnChange();
		});

		foreach(var lay in layers) {
			if(lay.visible)
				lay.FadeOutAndHide();
		}

		layers[n].ShowAndFadeIn();

		// True only when both eyes now show their originals; this is checked after the new layer
		// has started fading in.
		if(CheckOriginal(layers[n], isRight)) {
			GameState.Set("33_eye_ready_to_hint", false);
			OnChange = null;
			
			// The mouth animation plays only the first time. If the flag is already set it is
			// rewound, and the activator zone is shown immediately.
			if(GameState.SetIfNot(GS_33_ZOOM_HEAD_MOUTH_OPENED, true)) {
				m_animMouth.onFinish = (anim) => {
					m_zoneFindActivatorArmor.Show();
				};

				PlaySound(S_OPEN_MOUTH, false);

				m_animMouth.Play();
			}
			else {
				m_animMouth.Rewind();
				m_zoneFindActivatorArmor.Show();
			}

			m_zoneSwitchLeftEye.Hide();
			m_zoneSwitchRightEye.Hide();
		}
	}

	/// <summary>
	/// Updates only the side being checked and returns whether both sides match. For example, if
	/// the left matched when the pupil was applied and a right click then lands on the right
	/// original, the result is true.
	/// </summary>
	private bool CheckOriginal(Sprite current, bool isRight) {
		if(isRight)
			m_flagRightComplete = current.name == m_rightOriginalEye && isRight;
		else
			m_flagLeftComplete = current.name == m_leftOriginalEye && !isRight;
		
		return m_flagRightComplete && m_flagLeftComplete;
	}

	protected override void OnToolFoundFinish(Tool tool) {
		base.OnToolFoundFinish(tool);

		// Disables the zoom 1.5 s after the second of the two tools is found, in either order.
		if((tool.name == T_ANCHOR && Tools.Have(T_ACTIVATOR_ARMOR)) || (tool.name == T_ACTIVATOR_ARMOR && Tools.Have(T_ANCHOR)))
			DisableAt(1.5f);
	}
}
