/*
 * Shows and hides one full-screen loading overlay at a time, with all of its state held in static
 * fields. ShowLoadingAnim can capture the current screen into a sprite, then hides the cursor and
 * builds a looping composition centred on screen, replacing any earlier one. The composition
 * carries a localized "loading" title with a shadow. HideLoadingAnim fades the screenshot and
 * destroys it on a timer. It then stops the composition, fades it and its descendants, destroys it
 * after a short wait, and restores the cursor. The builders assemble 330x299 sequences from
 * textured elements whose animators key rotation, opacity and scale over a 5-second cycle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadingAnimation : MonoBehaviourEx
{
	/// <summary>
	/// Fade length for each element in FadeOutAnim; HideLoadingAnimImpl waits this plus 0.2 s (0.45
	/// s in all) before destroying the animation, so the fade can finish first.
	/// </summary>
	const float ANIM_FADEOUT_TIME = 0.25f;
	
	/// <summary>
	/// Screenshot shown under the animation; while it is non-null, ShowLoadingAnim takes no new
	/// capture.
	/// </summary>
	static Sprite		m_screenShot 	= null;
	/// <summary>
	/// Current animation root, set by ShowLoadingAnimImpl and faded and destroyed by
	/// HideLoadingAnimImpl.
	/// </summary>
	static MonoBehaviourEx	m_anim		= null;
	/// <summary>
	/// Base delay before the screenshot is destroyed after its fade starts (0.5 + 0.1 = 0.6 s);
	/// nothing here changes it.
	/// </summary>
	static float s_fadeOutDuration = .5f;
	/// <summary>
	/// Only stored by this class; every ShowLoadingAnim call resets it to zero at the end.
	/// </summary>
	static Vector2 s_animationPos = Vector2.zero;
	/// <summary>
	/// Assigned by CreateComposition1, which also gives both meshes the localized text.
	/// </summary>
	static TextMesh m_title;
	static TextMesh m_titleShadow;
	
	public static float fadeOutDuration { get { return s_fadeOutDuration; } }
	public static Vector2 animationPos 
	{ 
		get 
		{ 
			return s_animationPos; 
		} 
		
		set
		{
			s_animationPos = value;
		} 
	}
	
	/// <summary>
	/// Destroys the previous animation before building a new one, so repeated calls don't stack
	/// overlays.
	/// </summary>
	static void ShowLoadingAnimImpl()
	{
		App.OverrideCursor(Cursor.Type.None);
		
		if (m_anim != null)
		{
			Destroy(m_anim.gameObject);
		}
		
			
		// Randomizer.Select picks one builder from this array, and CreateFinalAnim then invokes
		// it.
		Func<CompositionSequence>[] anims = new Func<CompositionSequence>[1];
			
		anims[0] = CreateComposition1;
		
		m_anim = CreateFinalAnim(Randomizer.Select(anims));
	}
	
	public static void ShowLoadingAnim()
	{
		ShowLoadingAnim(false, true);
	}
	
	/// <summary>
	/// With both flags false, this only resets animationPos.
	/// </summary>
	public static void ShowLoadingAnim(bool withScreenShot, bool showCustomAnimation)
	{
		if (m_screenShot == null && withScreenShot) 
		{
			// The capture is sized to the camera view, e.g. a screen height of 768 at aspect 4:3
			// gives 1024x768, and is centred shifted by half a unit (511.5, 383.5 for a 1024x768
			// screen). Its z of -2500 sets it apart in depth from the animation root at -3700.
			var shotFormat = RenderTextureFormat.RGB565;
			var shotSize = new Vector2(
				App.ScreenHeight * App.instance.camera.aspect, 
				App.ScreenHeight);
			var shotPos = new Vector3(
				App.ScreenWidth/2 - .5f, 
				shotSize.y/2 - .5f, 
				-2500f);
			
			// The sprite is made without shader or texture and with its pivot at half its size;
			// the RGB565 capture is assigned as its texture right after.
			m_screenShot = Sprite.Create(
				"screen_shot",
				(Shader)null, // shader
				(Texture)null, // texture
				shotSize/2,
				shotSize);
	
			m_screenShot.texture = ScreenShot.Make(shotFormat, "Default");
			m_screenShot.transform.position = shotPos;
		}
		
		if (showCustomAnimation)
		{
			ShowLoadingAnimImpl();
		}
		
		s_animationPos = Vector2.zero;
	}
	
	/// <summary>
	/// Stopping the composition first ends its cycle; then the action sequence fades every element,
	/// waits 0.45 s and destroys the object. The cursor is restored even when no animation exists.
	/// </summary>
	static void HideLoadingAnimImpl()
	{	
		if(m_anim != null) {
			CompositionSequence components = m_anim.GetComponent<CompositionSequence>();
			if (components != null)
			{
				components.Stop();
			}
			m_anim.RunAction(
				Actions.Sequence.Create(Actions.CallFunc.Create(() => { FadeOutAnim(m_anim); }),
					Actions.Nop.Create(ANIM_FADEOUT_TIME+0.20f),
					Actions.CallFunc.Create(() => { Destroy(m_anim.gameObject); }))
			);
		}
			
		App.OverrideCursor(null);
	}
	
	/// <summary>
	/// The destroy timer fires 0.1 s after s_fadeOutDuration and checks the field again before
	/// acting. The field is not cleared, but Unity's == null reports a destroyed object as null, so
	/// a later ShowLoadingAnim can capture again.
	/// </summary>
	public static void HideLoadingAnim()
	{
		if (m_screenShot != null) 
		{
			FadeOut();
			
			App.instance.AddTimer(s_fadeOutDuration + 0.1f, (t) =>
				{
					if (m_screenShot != null) DestroyImmediate(m_screenShot.gameObject);
				});
		}
		
		HideLoadingAnimImpl();
	}
	
	/// <summary>
	/// Requires m_screenShot to be non-null; HideLoadingAnim checks this before calling.
	/// </summary>
	static void FadeOut()
	{
		var shaded = false;
		if (!shaded) m_screenShot.FadeOut();
	}
	
	/// <summary>
	/// Starts a fade on the root, then recurses into direct children that carry a MonoBehaviourEx.
	/// A child without one is skipped together with everything beneath it.
	/// </summary>
	static void FadeOutAnim(MonoBehaviourEx root)
	{
		root.RunAction(Actions.FadeOut.Create(ANIM_FADEOUT_TIME));
		
		for ( int i = 0; i < root.transform.childCount; ++i )
		{
			var elem = root.transform.GetChild(i).GetComponent<MonoBehaviourEx>();

			if (elem != null)
			{
				FadeOutAnim(elem);
			}
		}
	}
	
	/// <summary>
	/// For a 330x299 composition the hot spot becomes (165, 149.5), and the composition is placed
	/// at the screen centre. The hot-spot correction must run after the whole tree is built,
	/// because it rewrites the children's positions.
	/// </summary>
	static CompositionSequence CreateFinalAnim(Func<CompositionSequence> createAnim)
	{
		CompositionSequence comp = createAnim();
		
		comp.name = "signs";
		
		comp.hotSpot = new Vector2(comp.width / 2.0f, comp.height / 2.0f);
		comp.pos = new Vector2(App.ScreenWidth / 2, App.ScreenHeight / 2);
		
		CorrectPosForHotSpot(comp);		
		
		comp.z = -3700f;
		
		comp.manualUpdate = false;
			
		return comp;
	}
	
	/// <summary>
	/// For each element returned by GetObjects(false), this subtracts the parent's hot spot from
	/// the element's position and from every key of its animator's position trace. It then recurses
	/// using that element's own hot spot. Example: a child at (165, 149.5) under a (165, 149.5) hot
	/// spot ends at (0, 0). Each returned element must carry an Animator, or reading
	/// m_positionTrace throws.
	/// </summary>
	static void	CorrectPosForHotSpot(CompositionElement cs)
	{
		Vector2 hotSpot = cs.hotSpot;
		Vector2 scale = cs.scale;
		
		scale.x = Mathf.Abs(scale.x);
		scale.y = Mathf.Abs(scale.y);			
		
		var components = cs.GetObjects<CompositionElement> (false);
		
		foreach(var item in components)
		{
			item.pos = item.pos - hotSpot;
			
			Animator anim = item.GetComponent<Animator> ();
			
			AnimTraceVector2 scal_trace = anim.m_positionTrace;	
			
			for(int i = 0; i < scal_trace.keysCount; ++i)
			{										
				scal_trace.GetKey (i).value -= hotSpot;				
			}

			CorrectPosForHotSpot(item);
		}
	}
	
		
	static CompositionSequence CreateCompositionSequence()
	{
		return CompositionSequence.Create();
	}
	
	/// <summary>
	/// Only the texture path and size reach CompositionElement.Create; callers set the name
	/// afterwards.
	/// </summary>
	static CompositionElement CreateCompositionItem(string textureFileName, string name, Dictionary<string, string> parentsInfo, Vector2 size)
	{
		return CompositionElement.Create(textureFileName, size);
	}
	
	/// <summary>
	/// Called after all elements are parented, so names listed in parentsInfo (e.g. "4g_2" with
	/// "4_1") can be found in the sequence.
	/// </summary>
	static void ResolveParentInfo(Dictionary<string, string> parentsInfo, CompositionSequence mainSequence)
	{
		mainSequence.ResolveParentInfo(parentsInfo);
	} 
	
	/// <summary>
	/// The nested background composition pulses its scale from (1,1) to (0.877,0.95) at 2.5 s and
	/// back at 4.967 s. The title and shadow are added on top of it.
	/// </summary>
	static CompositionSequence CreateComposition1()
	{
		CompositionSequence sequence = CreateCompositionSequence();
		var tmpVar = 5f;
		sequence.duration = tmpVar;
		sequence.width = 330;
		sequence.height = 299;
		sequence.cyclic = true;
		//Create instances and parents
		CompositionElement element = null;
		Animator animator = null;
		// Each element takes z = depth, then depth drops by one more than the number of elements
		// GetObjects(true) reports under it. If three are reported, the next sibling starts at -5
		// instead of -2, beyond that subtree.
		float depth = -1;
		Dictionary<string, string> parentsInfo = new Dictionary<string, string>();
		element = CreateCompositionanimation_bg();
		element.name = "animation_bg_3";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		// Hot spot and position are both the centre; CorrectPosForHotSpot later subtracts the
		// parent's (165, 149.5), leaving (0, 0).
		element.hotSpot = new Vector2(165, 149.5f);
		element.pos = new Vector2(165, 149.5f);
		animator = element.gameObject.GetComponent<Animator>();
		// The lifetime matches the 5 s sequence duration; the last key at 4.967 s brings values
		// back to their start just before the cycle wraps.
		animator.SetLifeTime(0, 5);
		animator.Play();
		animator.SetKey(Animator.Trace.Scale, 0, new Vector2(1, 1));
		animator.SetKey(Animator.Trace.Scale, 2.5f, new Vector2(0.877f, 0.95f));
		animator.SetKey(Animator.Trace.Scale, 4.967f, new Vector2(1, 1));
		animator.Play();
	
		ResolveParentInfo (parentsInfo, sequence);
		
	
		sequence.Play();
	
		// title
		
		GameObject textObj = new GameObject("title");
		// The text stays empty until the end, so the shadow's copy of it is only a placeholder.
		m_title = textObj.AddComponent<TextMesh>();
		textObj.transform.parent = sequence.transform;
		textObj.transform.localPosition = new Vector3(0, 0, -900f);
		
		m_title.text = string.Empty;
		m_title.font =       (Font)Resources.Load("gui/font/mvboli_40");
		m_title.anchor =     TextAnchor.MiddleCenter;
		m_title.characterSize = 20;
		m_title.transform.localScale    = new Vector3(0.5f, 0.5f, 1);
		m_title.transform.localRotation = Quaternion.identity;
	
		MeshRenderer renderer2; 
		
		renderer2 = textObj.AddComponent<MeshRenderer>();	
		renderer2.castShadows      = false;
		renderer2.receiveShadows   = false;
		// new Material copies the font material, so the shader and colour changes below don't
		// touch the font's shared material.
		renderer2.sharedMaterial   = new Material(m_title.font.material);
		renderer2.sharedMaterial.shader  = Shader.Find("GUI/Text Shader");
		renderer2.sharedMaterial.color = new Color(1f, 0.99607843f, 0.5294118f, 1f);
		renderer2.enabled          = true;
		
		// title shadow
		
		GameObject	titleShadowObj = new GameObject("titleShadow");
		m_titleShadow = titleShadowObj.AddComponent<TextMesh>();
		titleShadowObj.transform.parent = sequence.transform;
		// The shadow is offset 3 right and 3 down, with z -899 beside the title's -900.
		titleShadowObj.transform.localPosition = new Vector3(3, -3, -899f);
		
		m_titleShadow.text = m_title.text;
		m_titleShadow.font =       (Font)Resources.Load("gui/font/mvboli_40");
		m_titleShadow.anchor =     TextAnchor.MiddleCenter;
		m_titleShadow.characterSize = 20;
		m_titleShadow.transform.localScale    = new Vector3(0.5f, 0.5f, 1);
		m_titleShadow.transform.localRotation = Quaternion.identity;
	
		MeshRenderer rendererShadow; 
		
		rendererShadow = titleShadowObj.AddComponent<MeshRenderer>();	
		rendererShadow.castShadows      = false;
		rendererShadow.receiveShadows   = false;
		rendererShadow.sharedMaterial   = new Material(m_titleShadow.font.material);
		rendererShadow.sharedMaterial.shader  = Shader.Find("GUI/Text Shader");
		rendererShadow.sharedMaterial.color = new Color(0f, 0f, 0f, 1f);
		rendererShadow.enabled          = true;
		
		// Both meshes get the same localized string from key "loading" in "common".
		m_title.text = Localization.GetString("loading", "common");
		m_titleShadow.text = Localization.GetString("loading", "common");
	
		return sequence;
	}
	
	/// <summary>
	/// Builds four full-size layers in two crossfading pairs. bg_4 turns from 0 to -22 while fading
	/// out, and bg_3 turns from 22 to 0 while fading in; the abstract pair mirrors this. The
	/// incoming layers start with their first key's angle and zero opacity, so frame one matches
	/// the keys.
	/// </summary>
	static CompositionSequence CreateCompositionanimation_bg()
	{
		CompositionSequence sequence = CreateCompositionSequence();
		var tmpVar = 5f;
		sequence.duration = tmpVar;
		sequence.width = 330;
		sequence.height = 299;
		sequence.cyclic = true;
		//Create instances and parents
		CompositionElement element = null;
		Animator animator = null;
		float depth = -1;
		Dictionary<string, string> parentsInfo = new Dictionary<string, string>();
		element = CreateCompositionItem("loading/textures/bg", "bg_4", parentsInfo, new Vector2(330f,299f));
		element.name = "bg_4";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(165, 149.5f);
		element.Resize();
		element.pos = new Vector2(165, 149.5f);
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.SetKey(Animator.Trace.Rotation, 0, 0);
		animator.SetKey(Animator.Trace.Rotation, 4.967f, -22);
		animator.SetKey(Animator.Trace.Opacity, 0, 1);
		animator.SetKey(Animator.Trace.Opacity, 4.967f, 0);
		animator.Play();
		element = CreateCompositionItem("loading/textures/bg", "bg_3", parentsInfo, new Vector2(330f,299f));
		element.name = "bg_3";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(165, 149.5f);
		element.Resize();
		element.pos = new Vector2(165, 149.5f);
		element.angle = 22;
		element.opacity = 0;
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.SetKey(Animator.Trace.Rotation, 0, 22);
		animator.SetKey(Animator.Trace.Rotation, 4.967f, 0);
		animator.SetKey(Animator.Trace.Opacity, 0, 0);
		animator.SetKey(Animator.Trace.Opacity, 4.967f, 1);
		animator.Play();
		element = CreateCompositionItem("loading/textures/abstract", "abstract_2", parentsInfo, new Vector2(330f,299f));
		element.name = "abstract_2";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(165, 149.5f);
		element.Resize();
		element.pos = new Vector2(165, 149.5f);
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.SetKey(Animator.Trace.Rotation, 0, 0);
		animator.SetKey(Animator.Trace.Rotation, 4.967f, 22);
		animator.SetKey(Animator.Trace.Opacity, 0, 1);
		animator.SetKey(Animator.Trace.Opacity, 4.967f, 0);
		animator.Play();
		element = CreateCompositionItem("loading/textures/abstract", "abstract_1", parentsInfo, new Vector2(330f,299f));
		element.name = "abstract_1";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(165, 149.5f);
		element.Resize();
		element.pos = new Vector2(165, 149.5f);
		element.angle = -22;
		element.opacity = 0;
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.SetKey(Animator.Trace.Rotation, 0, -22);
		animator.SetKey(Animator.Trace.Rotation, 4.967f, 0);
		animator.SetKey(Animator.Trace.Opacity, 0, 0);
		animator.SetKey(Animator.Trace.Opacity, 4.967f, 1);
		animator.Play();
	
		ResolveParentInfo (parentsInfo, sequence);
		
	
		sequence.Play();
		return sequence;
	}
	
	/// <summary>
	/// Background plus a 203x141 pair: 4g_2 fades from 1 to 0 at 2.5 s and back, while 4_1 pulses
	/// in scale. parentsInfo links 4g_2 to 4_1.
	/// </summary>
	static CompositionSequence CreateComposition4()
	{
		CompositionSequence sequence = CreateCompositionSequence();
		var tmpVar = 5f;
		sequence.duration = tmpVar;
		sequence.width = 330;
		sequence.height = 299;
		sequence.cyclic = true;
		//Create instances and parents
		CompositionElement element = null;
		Animator animator = null;
		float depth = -1;
		Dictionary<string, string> parentsInfo = new Dictionary<string, string>();
		parentsInfo.Add("4g_2", "4_1");
		element = CreateCompositionanimation_bg();
		element.name = "animation_bg_3";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(165, 149.5f);
		element.pos = new Vector2(165, 149.5f);
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.Play();
		element = CreateCompositionItem("loading/textures/4g", "4g_2", parentsInfo, new Vector2(203f,141f));
		element.name = "4g_2";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(101.5f, 70.5f);
		element.Resize();
		element.pos = new Vector2(101.125f, 228.5f);
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.SetKey(Animator.Trace.Opacity, 0, 1);
		animator.SetKey(Animator.Trace.Opacity, 2.5f, 0);
		animator.SetKey(Animator.Trace.Opacity, 4.967f, 1);
		animator.Play();
		element = CreateCompositionItem("loading/textures/4", "4_1", parentsInfo, new Vector2(203f,141f));
		element.name = "4_1";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(101.5f, 70.5f);
		element.Resize();
		element.pos = new Vector2(167, 145.5f);
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.SetKey(Animator.Trace.Scale, 0, new Vector2(1, 1));
		animator.SetKey(Animator.Trace.Scale, 2.5f, new Vector2(0.877f, 0.95f));
		animator.SetKey(Animator.Trace.Scale, 4.967f, new Vector2(1, 1));
		animator.Play();
	
		ResolveParentInfo (parentsInfo, sequence);
		
	
		sequence.Play();
		return sequence;
	}
	
	/// <summary>
	/// Same layout as CreateComposition4 with the 143x153 pair 3g_2 and 3_1.
	/// </summary>
	static CompositionSequence CreateComposition3()
	{
		CompositionSequence sequence = CreateCompositionSequence();
		var tmpVar = 5f;
		sequence.duration = tmpVar;
		sequence.width = 330;
		sequence.height = 299;
		sequence.cyclic = true;
		//Create instances and parents
		CompositionElement element = null;
		Animator animator = null;
		float depth = -1;
		Dictionary<string, string> parentsInfo = new Dictionary<string, string>();
		parentsInfo.Add("3g_2", "3_1");
		element = CreateCompositionanimation_bg();
		element.name = "animation_bg_3";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(165, 149.5f);
		element.pos = new Vector2(165, 149.5f);
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.Play();
		element = CreateCompositionItem("loading/textures/3g", "3g_2", parentsInfo, new Vector2(143f,153f));
		element.name = "3g_2";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(71.5f, 76.5f);
		element.Resize();
		element.pos = new Vector2(71.125f, 223);
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.SetKey(Animator.Trace.Opacity, 0, 1);
		animator.SetKey(Animator.Trace.Opacity, 2.5f, 0);
		animator.SetKey(Animator.Trace.Opacity, 4.967f, 1);
		animator.Play();
		element = CreateCompositionItem("loading/textures/3", "3_1", parentsInfo, new Vector2(143f,153f));
		element.name = "3_1";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(71.5f, 76.5f);
		element.Resize();
		element.pos = new Vector2(160, 149.5f);
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.SetKey(Animator.Trace.Scale, 0, new Vector2(1, 1));
		animator.SetKey(Animator.Trace.Scale, 2.5f, new Vector2(0.877f, 0.95f));
		animator.SetKey(Animator.Trace.Scale, 4.967f, new Vector2(1, 1));
		animator.Play();
	
		ResolveParentInfo (parentsInfo, sequence);
		
	
		sequence.Play();
		return sequence;
	}
	
	/// <summary>
	/// Same layout with the 134x143 pair 2g_2 and 2_1; the background here has a lifetime but no
	/// scale keys.
	/// </summary>
	static CompositionSequence CreateComposition2()
	{
		CompositionSequence sequence = CreateCompositionSequence();
		var tmpVar = 5f;
		sequence.duration = tmpVar;
		sequence.width = 330;
		sequence.height = 299;
		sequence.cyclic = true;
		//Create instances and parents
		CompositionElement element = null;
		Animator animator = null;
		float depth = -1;
		Dictionary<string, string> parentsInfo = new Dictionary<string, string>();
		parentsInfo.Add("2g_2", "2_1");
		element = CreateCompositionanimation_bg();
		element.name = "animation_bg_3";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(165, 149.5f);
		element.pos = new Vector2(165, 149.5f);
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.Play();
		element = CreateCompositionItem("loading/textures/2g", "2g_2", parentsInfo, new Vector2(134f,143f));
		element.name = "2g_2";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(67, 71.5f);
		element.Resize();
		element.pos = new Vector2(67.125f, 227.5f);
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.SetKey(Animator.Trace.Opacity, 0, 1);
		animator.SetKey(Animator.Trace.Opacity, 2.5f, 0);
		animator.SetKey(Animator.Trace.Opacity, 4.967f, 1);
		animator.Play();
		element = CreateCompositionItem("loading/textures/2", "2_1", parentsInfo, new Vector2(134f,143f));
		element.name = "2_1";
		element.transform.parent = sequence.transform;
		element.z = depth;
		depth -= element.GetObjects<CompositionElement>(true).Count + 1;
		element.hotSpot = new Vector2(67, 71.5f);
		element.Resize();
		element.pos = new Vector2(160, 149.5f);
		animator = element.gameObject.GetComponent<Animator>();
		animator.SetLifeTime(0, 5);
		animator.SetKey(Animator.Trace.Scale, 0, new Vector2(1, 1));
		animator.SetKey(Animator.Trace.Scale, 2.5f, new Vector2(0.877f, 0.95f));
		animator.SetKey(Animator.Trace.Scale, 4.967f, new Vector2(1, 1));
		animator.Play();
	
		ResolveParentInfo (parentsInfo, sequence);
		
	
		sequence.Play();
		return sequence;
	}
}
