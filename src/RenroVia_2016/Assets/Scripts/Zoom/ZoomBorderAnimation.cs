/*
 * Builds a looping animated frame around a zoom view and attaches it to the GameObject that
 * carries the ZoomScene component. Start reads that component into m_zoom, picks one of three
 * layouts from the component's base class, and calls the matching Show method. That method asks a
 * Create method for a CompositionSequence tree, parents it under the zoom object, centres its hot
 * spot and places it. Each Create method makes its own root sequence and adds children through
 * CreateCompositionItem or a nested Create method. It gives every child a lower z than the one
 * before and its own Animator keyframes, then resolves the name-to-parent map and calls Play.
 * m_zoom must be set before any Show method runs, and m_mediator is used only by the round layout.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The animation tree this component builds is parented under the zoom scene's own transform, so it
/// moves with that object and is destroyed along with it.
/// </summary>
class ZoomBorderAnimation : MonoBehaviour {
    /// <summary>
    /// Assigned once in Start and read by all three Show methods for the parent transform, so none
    /// of them may be called before Start has run.
    /// </summary>
    private ZoomScene m_zoom;
    /// <summary>
    /// Created only by ShowRoundWindowAnimation; it sits between the finished round animation and
    /// its ring mechanism child, adding one extra transform level to that branch.
    /// </summary>
    private GameObject m_mediator;

    private void Start() {
        // If the GameObject has no ZoomScene component, GetComponent returns null and GetZoomType
        // then throws on zoom.GetType(), so a ZoomScene is a precondition for this component.
        m_zoom = gameObject.GetComponent<ZoomScene>();
		// Every ZoomType value has a case, so exactly one Show method runs per Start.
		switch (GetZoomType(m_zoom)) {
		case ZoomType.Round:
			ShowRoundWindowAnimation ();
			break;
		case ZoomType.Tall:
			ShowTallWindowAnimation ();
			break;
		case ZoomType.Wide:
			ShowWideWindowAnimation ();
			break;
		}
    }

    /// <summary>
    /// Selects the layout: Round builds the 628×522 frame, Tall the 806×872 frame and Wide the
    /// 1102×812 frame.
    /// </summary>
    private enum ZoomType { Round, Wide, Tall }

    /// <summary>
    /// Compares only the immediate base class of the component's runtime type. A class deriving
    /// directly from ZoomSceneWide gives Wide, and one deriving directly from ZoomSceneTall gives
    /// Tall. Everything else gives Round, including a component whose class is ZoomSceneWide itself
    /// or one that derives from it through an intermediate class.
    /// </summary>
    private ZoomType GetZoomType(ZoomScene zoom) {
        if (zoom.GetType().BaseType == typeof(ZoomSceneWide))
            return ZoomType.Wide;
        else if (zoom.GetType().BaseType == typeof(ZoomSceneTall))
            return ZoomType.Tall;
        else
            return ZoomType.Round;
    }

    #region ANIMATIONS

    /// <summary>
    /// Decides the kind of object from the parent map. If the name appears as a value, some other
    /// child hangs under it, so a CompositionSequence is built. Otherwise a plain
    /// CompositionElement is built. For example, with {"PORHEN_3":"NAKLADKA_2",
    /// "VAL_4":"PORHEN_3"}, NAKLADKA_2 and PORHEN_3 become sequences. VAL_4 appears only as a key
    /// and HESTERNIA_2_6 not at all, so both become elements.
    /// </summary>
    public CompositionElement CreateCompositionItem(string textureFileName, string name, Dictionary<string, string> parentsInfo, int width, int height) {
        // ContainsValue scans every entry, which is cheap here because the maps hold at most two
        // pairs.
        if (parentsInfo.ContainsValue(name))
            return CreateCompositionSequenceWithSprite(textureFileName, width, height);
        return CreateCompositionElement(textureFileName, width, height);
    }

    /// <summary>
    /// Loads the texture by path through SubstituteHDTextures and hands both the path and the
    /// result to the overload below; the path is kept only for the warning text.
    /// </summary>
    public CompositionElement CreateCompositionElement(string textureFileName, int width, int height)
    {
    	return CreateCompositionElement(textureFileName, SubstituteHDTextures.ResourcesLoad(textureFileName), width, height);
    }

    /// <summary>
    /// Creates a fresh GameObject holding an Animator and a CompositionElement, both with
    /// manualUpdate = true. The element ignores the mouse and skips automatic collider creation.
    /// Callers later flip manualUpdate only on top-level or specially handled objects, so ordinary
    /// children keep these construction settings.
    /// </summary>
    public CompositionElement CreateCompositionElement(string textureFileName, Texture texture, int width, int height) {
        var gameObject = new GameObject();
        var animator = gameObject.AddComponent<Animator>();
        animator.manualUpdate = true;
        var element = gameObject.AddComponent<CompositionElement>();
        element.manualUpdate = true;
        element.omitColliderAutoCreation = true;
        element.ignoreMouse = true;
        // Width and height are assigned before Init in this method, so Init sees the requested
        // size.
        element.width = width;
        element.height = height;
        // Every element and sequence in this class uses the same shader name; Shader.Find returns
        // null when no shader with that name is available.
        element.Init(Shader.Find("vexillum/Sprites/Normal"), texture);

        // A missing texture is only reported, with the warning followed by the requested path. The
        // element is still returned, so callers never receive null from here.
        if (texture == null) {
            Debug.LogWarning("texture not found");
            Debug.LogWarning(textureFileName);
        }

        return element;
    }

    /// <summary>
    /// Mirrors CreateCompositionElement but adds a CompositionSequence, the kind of object other
    /// children can be attached to. It loads the texture itself. It assigns width and height after
    /// Init rather than before, so keep that order if changing either method.
    /// </summary>
    public CompositionSequence CreateCompositionSequenceWithSprite(string textureFileName, int width, int height ) {

        var texture = SubstituteHDTextures.ResourcesLoad(textureFileName);
        var gameObject = new GameObject();
        var animator = gameObject.AddComponent<Animator>();
        animator.manualUpdate = true;
        var element = gameObject.AddComponent<CompositionSequence>();
        element.manualUpdate = true;
        element.omitColliderAutoCreation = true;
        element.ignoreMouse = true;
        element.Init(Shader.Find("vexillum/Sprites/Normal"), texture);
        element.width = width;
        element.height = height;

        // As in the element builder, a missing texture still yields a usable sequence object and
        // two log warnings.
        if (texture == null) {
            Debug.LogWarning("texture not found");
            Debug.LogWarning(textureFileName);
        }

        return element;
    }

    /// <summary>
    /// Delegates to the sequence. Each builder calls it only after every child has been created,
    /// named and parented, because the map's keys and values are those children's name strings.
    /// </summary>
    public void ResolveParentInfo(Dictionary<string, string> parentsInfo, CompositionSequence mainSequence) {
        mainSequence.ResolveParentInfo(parentsInfo);
    }

    /// <summary>
    /// Builds the round frame, centres and places it under the zoom object, then inserts m_mediator
    /// between the frame and its ring mechanism child. It switches that mechanism to self-update.
    /// </summary>
    private void ShowRoundWindowAnimation() {
        // A new GameObject starts at the scene root; it stays there until it is parented to the
        // animation further down.
        m_mediator = new GameObject("mediator");
        var animation = CreateCompositionWINDOWS_480_480();
        animation.transform.parent = m_zoom.gameObject.transform;
        animation.name = "window_animation";
        // Half the sequence size: 628/2 = 314 and 522/2 = 261, so the hot spot is the frame's
        // centre.
        animation.hotSpot = new Vector2 (animation.width / 2.0f, animation.height / 2.0f);
        // The x value is 1262 − 262 = 1000. The y value is half of App.ScreenHeight.
        animation.pos = new Vector2 (1262-262, App.ScreenHeight / 2);
        // Called after hotSpot and pos are set, so the correction uses the centre hot spot
        // assigned above.
        animation.CorrectChildPosForHotSpot ();
        animation.z = -905;
        // Only the top sequence is switched to manualUpdate = false here; its children keep the
        // true value set when they were created.
        animation.manualUpdate = false;

        // Re-parenting the mechanism changes its chain from animation → mechanism to animation →
        // mediator → mechanism.
        m_mediator.transform.parent = animation.transform;
        // All four lookups use the name assigned in CreateCompositionWINDOWS_480_480, so renaming
        // that child requires changing each of these strings.
        animation.GetChild ("anim_ring_mechanism_5", true).transform.parent = m_mediator.transform;
	    // The sequence and its Animator are switched to manualUpdate = false separately, because
	    // both were created with manualUpdate = true.
	    animation.GetChild ("anim_ring_mechanism_5", true).GetComponent<CompositionSequence> ().manualUpdate = false;
	    animation.GetChild ("anim_ring_mechanism_5", true).GetComponent<CompositionSequence> ().animator.manualUpdate = false;
	    // The mechanism's Animator was given SetLifeTime(0f, 1f) when built. This clears
	    // m_lifeTimeDefined on it after the whole tree has already started playing.
	    animation.GetChild ("anim_ring_mechanism_5", true).GetComponent<CompositionSequence> ().animator.m_lifeTimeDefined = false;
        
    	}

/// <summary>
/// Builds the round frame: a cyclic 628×522 sequence lasting 1.633 s with three children added in
/// order, a smoke sprite sheet, the window picture and the nested ring mechanism. Each child gets a
/// lower z than the previous one.
/// </summary>
public CompositionSequence CreateCompositionWINDOWS_480_480(){
    CompositionSequence element = CompositionSequence.Create();
    // This duration equals the window child's lifetime below, 0 to 1.633 s. The smoke child runs 0
    // to 1.625 s and the mechanism 0 to 1 s inside it.
    float duration = 1.633f;
    element.duration = duration;
    	element.width = 628;
    	element.height = 522;
    	element.cyclic = true;
    CompositionElement childElement = null;
    Animator childAnimator = null;
    float z = -1;

    // The map stays empty in this builder, so CreateCompositionItem returns plain
    // CompositionElements for both textured children.
    Dictionary<string, string> ParentsInfo = new Dictionary<string, string>();
		childElement = CreateCompositionItem("gui/zoom/gray_smoke_[01-39]", "gray_smoke_01_39_7", ParentsInfo, 43, 80);
    	childElement.name = "gray_smoke_01_39_7";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		// z steps down by the number of CompositionElement objects GetObjects reports for the
 		// child, plus one. A child with a larger subtree leaves a larger gap before the next
 		// sibling: if it reports n, the next sibling sits n + 1 lower.
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		// The sheet holds 39 frames in a 10 × 4 grid of 40 cells. At 24 FPS, one pass takes 39 /
		// 24 = 1.625 s, the same span given to SetLifeTime below.
		childElement.framesCount = 39;
		childElement.autoPlayType = ChangeType.StartToEndCycled;
		childElement.FPS = 24f;
		childElement.colsCount = 10;
		childElement.rowsCount = 4;
		// FitToFrame runs after the frame count and grid are set and before hotSpot and Resize, so
		// those later steps work on the single-frame size.
		childElement.FitToFrame();
		childElement.hotSpot = new Vector2(21.5f, 40f);
		childElement.Resize();
		// The position works out to (608, 303); the hot spot (21.5, 40) is the centre of the 43×80
		// frame.
		childElement.pos = new Vector2(582f+26f, 263f+40f);
		childElement.angle = 13.031f;
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1.625f);
		childAnimator.Play();

		// The window picture has the same 628×522 size as the sequence, and its hot spot and
		// position are both the centre (314, 261). It therefore covers the sequence exactly.
		childElement = CreateCompositionItem("gui/zoom/WINDOWS_480_480", "WINDOWS_480_480_6", ParentsInfo, 628, 522);
    	childElement.name = "WINDOWS_480_480_6";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(314f, 261f);
    	childElement.Resize();
		childElement.pos = new Vector2(314f, 261f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1.633f);
		childAnimator.Play();

		// The mechanism comes from a nested builder rather than CreateCompositionItem. The name
		// assigned next is the one ShowRoundWindowAnimation later looks up.
		childElement = CreateCompositionanim_ring_mechanism();
    	childElement.name = "anim_ring_mechanism_5";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		// Unlike the textured children, no Resize call follows the hot spot for this nested
		// sequence.
		childElement.hotSpot = new Vector2(314f, 261f);
		childElement.pos = new Vector2(314f, 261f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		// Lifetime 0 to 1 s matches the nested sequence's own 1 s duration.
		childAnimator.SetLifeTime(0f, 1f);
		childAnimator.Play();

    // An empty map is passed here; only the three mechanism builders fill theirs.
    ResolveParentInfo(ParentsInfo, element);
    element.Play();
    return element;
}public CompositionSequence CreateCompositionanim_ring_mechanism(){
    CompositionSequence element = CompositionSequence.Create();
    float duration = 1f;
    element.duration = duration;
    	element.width = 628;
    	element.height = 522;
    	element.cyclic = true;
    CompositionElement childElement = null;
    Animator childAnimator = null;
    float z = -1;

    Dictionary<string, string> ParentsInfo = new Dictionary<string, string>();
		// The map is filled before any child is created because CreateCompositionItem reads it to
		// choose the kind of each child. It encodes NAKLADKA_2 → PORHEN_3 → VAL_4. Dictionary.Add
		// throws on a repeated key, so a child can have only one parent entry.
		ParentsInfo.Add ("PORHEN_3", "NAKLADKA_2");
		ParentsInfo.Add ("VAL_4", "PORHEN_3");

		// HESTERNIA_2_6 is absent from the map's values, so it is built as a plain element; its
		// hot spot is the centre of its 42×42 texture.
		childElement = CreateCompositionItem("gui/zoom/HESTERNIA_2", "HESTERNIA_2_6", ParentsInfo, 42, 42);
    	childElement.name = "HESTERNIA_2_6";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(21f, 21f);
    	childElement.Resize();
		childElement.pos = new Vector2(522f, 144f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
// The rotation runs from 0 to −360 degrees over the 1 s cycle, one full clockwise-signed turn. End
// and start therefore show the same angle and the loop has no visible jump.
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, -360f);
		childAnimator.Play();

		// This disc turns the opposite way, 0 to +360 degrees per second, around the centre of its
		// 52×52 texture.
		childElement = CreateCompositionItem("gui/zoom/HESTERNIA_1", "HESTERNIA_1_5", ParentsInfo, 52, 52);
    	childElement.name = "HESTERNIA_1_5";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(26f, 26f);
    	childElement.Resize();
		childElement.pos = new Vector2(545f, 169f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, 360f);
		childAnimator.Play();

		// VAL_4 is only a key in the map, never a value, so it becomes a plain element that is
		// later resolved under PORHEN_3.
		childElement = CreateCompositionItem("gui/zoom/VAL", "VAL_4", ParentsInfo, 20, 76);
    	childElement.name = "VAL_4";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		// The hot spot sits at y = 75.5 of the 76-pixel height, so movement and rotation are
		// measured from the texture's bottom edge.
		childElement.hotSpot = new Vector2(9.75f, 75.5f);
    	childElement.Resize();
		childElement.pos = new Vector2(9.75f, 503.5f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
// Only y moves while x stays at 9.75. The value goes from 503.5 up to 511.5 at 0.5 s and back to
// 503.5 at 1 s, so the first and last keys match for a seamless cycle.
childAnimator.SetKey (Animator.Trace.Position, 0f, new Vector2(9.75f, 503.5f));
childAnimator.SetKey (Animator.Trace.Position, 0.067f, new Vector2(9.75f, 503.366f));
childAnimator.SetKey (Animator.Trace.Position, 0.1f, new Vector2(9.75f, 503.9f));
childAnimator.SetKey (Animator.Trace.Position, 0.3f, new Vector2(9.75f, 509.79f));
childAnimator.SetKey (Animator.Trace.Position, 0.4f, new Vector2(9.75f, 511.146f));
childAnimator.SetKey (Animator.Trace.Position, 0.5f, new Vector2(9.75f, 511.5f));
childAnimator.SetKey (Animator.Trace.Position, 0.6f, new Vector2(9.75f, 511.1f));
childAnimator.SetKey (Animator.Trace.Position, 0.667f, new Vector2(9.75f, 510.433f));
childAnimator.SetKey (Animator.Trace.Position, 0.733f, new Vector2(9.75f, 506.838f));
childAnimator.SetKey (Animator.Trace.Position, 0.833f, new Vector2(9.75f, 503.963f));
childAnimator.SetKey (Animator.Trace.Position, 0.9f, new Vector2(9.75f, 503.678f));
childAnimator.SetKey (Animator.Trace.Position, 1f, new Vector2(9.75f, 503.5f));
		childAnimator.Play();

		// PORHEN_3 is a map value, VAL_4's parent, so CreateCompositionItem returns a
		// CompositionSequence for it.
		childElement = CreateCompositionItem("gui/zoom/PORHEN", "PORHEN_3", ParentsInfo, 20, 52);
    	childElement.name = "PORHEN_3";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(7.5f, 37f);
    	childElement.Resize();
		childElement.pos = new Vector2(35.5f, 500.0f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
// The angle rises from 0 to a peak of 32 degrees at 0.5 s, then falls back to 0 at 1 s, which lets
// the cyclic sequence repeat smoothly.
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.133f, 14.876f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.233f, 24.633f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.3f, 28.675f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.367f, 31.117f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.433f, 31.858f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.5f, 32f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.533f, 27.489f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.6f, 19.367f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.7f, 7.334f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.833f, 3.169f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, 0f);
		childAnimator.Play();

		// NAKLADKA_2 is also a map value, PORHEN_3's parent, so it becomes a sequence. It is
		// created last of the three chained children.
		childElement = CreateCompositionItem("gui/zoom/NAKLADKA", "NAKLADKA_2", ParentsInfo, 48, 34);
    	childElement.name = "NAKLADKA_2";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(10.5f, 24.5f);
    	childElement.Resize();
		childElement.pos = new Vector2(516.5f, 240f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
// Three keys give a single swing from 0 to −30 degrees at 0.5 s and back to 0.
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.5f, -30f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, 0f);
		childAnimator.Play();

		// The light group is a nested two-sprite sequence, so the opacity keys below fade both
		// glows together.
		childElement = CreateCompositionlightRound();
    	childElement.name = "light_1";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(551f, 406f);
		childElement.pos = new Vector2(79.5f,115.5f);
		// The starting opacity is practically zero and agrees with the first opacity key of 0.
		childElement.opacity = 3.2339123E-08f;
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
// The opacity climbs to 0.36 at 0.17 s and peaks at 0.66 at 0.451 s. It then drops in steps to 0
// at 0.864 s, blips to 0.049, and returns to 0 at 0.967 s.
childAnimator.SetKey (Animator.Trace.Opacity, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.17f, 0.36f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.25f, 0.34f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.451f, 0.66f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.57f, 0.464f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.607f, 0.507f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.761f, 0.127f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.812f, 0.239f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.864f, 0f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.915f, 0.049f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.967f, 0f);
		childAnimator.Play();

    // Resolution happens after all six children exist, because the chain's top, NAKLADKA_2, is
    // only created just above.
    ResolveParentInfo(ParentsInfo, element);
    element.Play();
    return element;
}public CompositionSequence CreateCompositionlightRound(){
    CompositionSequence element = CompositionSequence.Create();
    float duration = 1f;
    element.duration = duration;
    	element.width = 1102;
    	element.height = 812;
    	element.cyclic = true;
    CompositionElement childElement = null;
    Animator childAnimator = null;
    float z = -1;

    Dictionary<string, string> ParentsInfo = new Dictionary<string, string>();
		childElement = CreateCompositionItem("gui/zoom/ligth_glow_red", "ligth_glow_red_2", ParentsInfo, 40, 40);
    	childElement.name = "ligth_glow_red_2";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(20f, 20f);
    	childElement.Resize();
		childElement.pos = new Vector2(944.75f, 698f);
		// Nominal size after scaling: 40 × 0.713 ≈ 28.5 pixels per side.
		childElement.scale = new Vector2(0.713f, 0.713f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		// The lifetime is set with no keys, so this glow's appearance over time comes from the
		// parent's opacity animation.
		childAnimator.SetLifeTime(0f, 1f);
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/ligth_glow_red", "ligth_glow_red_1", ParentsInfo, 40, 40);
    	childElement.name = "ligth_glow_red_1";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(20f, 20f);
    	childElement.Resize();
		childElement.pos = new Vector2(981.5f, 678.75f);
		// Nominal size after scaling: 40 × 0.513 ≈ 20.5 pixels per side.
		childElement.scale = new Vector2(0.513f, 0.513f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
		childAnimator.Play();

    ResolveParentInfo(ParentsInfo, element);
    element.Play();
    return element;
}

    /// <summary>
    /// Builds the tall frame and places it under the zoom object. No mediator is used here; the
    /// lifetime flag of the mechanism is cleared inside CreateAnim instead.
    /// </summary>
    private void ShowTallWindowAnimation () {
        var animation = CreateAnim();
	    animation.transform.parent = m_zoom.gameObject.transform;
	    
	    animation.name = "window_animation";
	    // Half the 806×872 size gives a centre hot spot of (403, 436).
	    animation.hotSpot = new Vector2 (animation.width / 2.0f, animation.height / 2.0f);
	    // The position works out to (974, 535).
	    animation.pos = new Vector2 (980-6, 787-252);
	    animation.CorrectChildPosForHotSpot ();
	    animation.z = -905;
        animation.manualUpdate = false; 
    }

/// <summary>
/// Builds the tall frame: a cyclic 806×872 sequence lasting 2 s with a nested smoke group, the
/// window picture and the nested mechanism, in that order.
/// </summary>
public CompositionSequence CreateAnim(){
    CompositionSequence element = CompositionSequence.Create();
    float duration = 2f;
    element.duration = duration;
    	element.width = 806;
    	element.height = 872;
    	element.cyclic = true;
    CompositionElement childElement = null;
    Animator childAnimator = null;
    float z = -1;

    Dictionary<string, string> ParentsInfo = new Dictionary<string, string>();
		// The smoke group is itself a 2 s, 806×872 sequence, so its centre hot spot and position
		// line up with this frame's centre.
		childElement = CreateCompositionanimation_smoke_600();
    	childElement.name = "animation_smoke_600_7";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(403f, 436f);
		childElement.pos = new Vector2(403f, 436f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 2f);
		childAnimator.Play();

		// The window picture is sized to the whole 806×872 sequence and centred on it.
		childElement = CreateCompositionItem("gui/zoom/WINDOWS_600_800", "WINDOWS_600_800_6", ParentsInfo, 806, 872);
    	childElement.name = "WINDOWS_600_800_6";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(403f, 436f);
    	childElement.Resize();
		childElement.pos = new Vector2(403f, 436f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 2f);
		childAnimator.Play();

		// The mechanism sequence is built at 1102×812, so its hot spot (551, 406) is its own
		// centre. The position (256, 479) is what moves it within the smaller tall frame.
		childElement = CreateCompositionanim_mechanism_tall();
    	childElement.name = "anim_mechanism_5";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(551f, 406f);
		childElement.pos = new Vector2(256f, 479f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		// The mechanism's lifetime covers 0 to 1 s of this 2 s parent.
		childAnimator.SetLifeTime(0f, 1f);
		childAnimator.Play();

    ResolveParentInfo(ParentsInfo, element);
    // After Play, the next statement casts childElement to CompositionSequence and clears
    // m_lifeTimeDefined on its Animator. That relies on the mechanism being the last child
    // assigned above; if another plain element were added after it, the cast would throw
    // InvalidCastException.
    element.Play();
    ((CompositionSequence)childElement).animator.m_lifeTimeDefined = false;
    return element;
}public CompositionSequence CreateCompositionanim_mechanism_tall(){
    CompositionSequence element = CompositionSequence.Create();
    float duration = 1f;
    element.duration = duration;
    	element.width = 1102;
    	element.height = 812;
    	element.cyclic = true;
    CompositionElement childElement = null;
    Animator childAnimator = null;
    float z = -1;

    Dictionary<string, string> ParentsInfo = new Dictionary<string, string>();
		// This map gives the same NAKLADKA_2 → PORHEN_3 → VAL_4 chain as in the round mechanism,
		// so the same three children become sequences or elements.
		ParentsInfo.Add ("PORHEN_3", "NAKLADKA_2");
		ParentsInfo.Add ("VAL_4", "PORHEN_3");

		childElement = CreateCompositionItem("gui/zoom/HESTERNIA_2", "HESTERNIA_2_6", ParentsInfo, 42, 42);
    	childElement.name = "HESTERNIA_2_6";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(21f, 21f);
    	childElement.Resize();
		// The discs sit near the right edge of the 1102-wide sequence, where x ranges from 1019 to
		// 1031.
		childElement.pos = new Vector2(1019f, 407f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, -360f);
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/HESTERNIA_1", "HESTERNIA_1_5", ParentsInfo, 52, 52);
    	childElement.name = "HESTERNIA_1_5";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(26f, 26f);
    	childElement.Resize();
		childElement.pos = new Vector2(1031f, 442f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, 360f);
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/VAL", "VAL_4", ParentsInfo, 20, 76);
    	childElement.name = "VAL_4";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(9.75f, 75.5f);
    	childElement.Resize();
		childElement.pos = new Vector2(9.75f, 787.5f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
// The y value goes from 787.5 up to 794.536 at 0.117 s and down to 770.949 at 0.683 s, then back
// to 787.5 at 1 s. This is a larger, two-sided swing than the round version's 8-pixel rise.
childAnimator.SetKey (Animator.Trace.Position, 0f, new Vector2(9.75f, 787.5f));
childAnimator.SetKey (Animator.Trace.Position, 0.05f, new Vector2(9.75f, 792.523f));
childAnimator.SetKey (Animator.Trace.Position, 0.117f, new Vector2(9.75f, 794.536f));
childAnimator.SetKey (Animator.Trace.Position, 0.25f, new Vector2(9.75f, 793.996f));
childAnimator.SetKey (Animator.Trace.Position, 0.367f, new Vector2(9.75f, 789.27f));
childAnimator.SetKey (Animator.Trace.Position, 0.5f, new Vector2(9.75f, 778.5f));
childAnimator.SetKey (Animator.Trace.Position, 0.617f, new Vector2(9.75f, 772.496f));
childAnimator.SetKey (Animator.Trace.Position, 0.683f, new Vector2(9.75f, 770.949f));
childAnimator.SetKey (Animator.Trace.Position, 0.75f, new Vector2(9.75f, 771.004f));
childAnimator.SetKey (Animator.Trace.Position, 0.817f, new Vector2(9.75f, 773.001f));
childAnimator.SetKey (Animator.Trace.Position, 0.883f, new Vector2(9.75f, 778.99f));
childAnimator.SetKey (Animator.Trace.Position, 1f, new Vector2(9.75f, 787.5f));
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/PORHEN", "PORHEN_3", ParentsInfo, 20, 52);
    	childElement.name = "PORHEN_3";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(7.5f, 37f);
    	childElement.Resize();
		childElement.pos = new Vector2(35.5f, 790.0f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
// This swing is smaller than the round version. The angle dips to −6.967 degrees at 0.367 s, rises
// slightly above zero to 0.62 at 0.883 s, and returns to 0.
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.117f, -0.867f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.25f, -4f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.367f, -6.967f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.5f, -2f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.617f, -2.947f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.75f, -0.6f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.883f, 0.62f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, 0f);
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/NAKLADKA", "NAKLADKA_2", ParentsInfo, 48, 34);
    	childElement.name = "NAKLADKA_2";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(10.5f, 24.5f);
    	childElement.Resize();
		childElement.pos = new Vector2(990.5f, 530.5f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
// NAKLADKA_2 swings to −12 degrees at 0.5 s here, compared with −30 in the round mechanism.
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.5f, -12f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, 0f);
		childAnimator.Play();

		// The light group uses the same opacity keys as the round mechanism. Here its position
		// equals its hot spot (551, 406), the centre of its 1102×812 size.
		childElement = CreateCompositionlightTall();
    	childElement.name = "light_1";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(551f, 406f);
		childElement.pos = new Vector2(551f, 406f);
		childElement.opacity = 3.2339123E-08f;
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
childAnimator.SetKey (Animator.Trace.Opacity, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.17f, 0.36f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.25f, 0.34f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.451f, 0.66f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.57f, 0.464f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.607f, 0.507f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.761f, 0.127f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.812f, 0.239f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.864f, 0f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.915f, 0.049f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.967f, 0f);
		childAnimator.Play();

    ResolveParentInfo(ParentsInfo, element);
    element.Play();
    return element;
}public CompositionSequence CreateCompositionlightTall(){
    CompositionSequence element = CompositionSequence.Create();
    float duration = 1f;
    element.duration = duration;
    	element.width = 1102;
    	element.height = 812;
    	element.cyclic = true;
    CompositionElement childElement = null;
    Animator childAnimator = null;
    float z = -1;

    Dictionary<string, string> ParentsInfo = new Dictionary<string, string>();
		childElement = CreateCompositionItem("gui/zoom/ligth_glow_red", "ligth_glow_red_2", ParentsInfo, 40, 40);
    	childElement.name = "ligth_glow_red_2";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(20f, 20f);
    	childElement.Resize();
		childElement.pos = new Vector2(944.75f, 698f);
		childElement.scale = new Vector2(0.713f, 0.713f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/ligth_glow_red", "ligth_glow_red_1", ParentsInfo, 40, 40);
    	childElement.name = "ligth_glow_red_1";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(20f, 20f);
    	childElement.Resize();
		childElement.pos = new Vector2(981.5f, 678.75f);
		childElement.scale = new Vector2(0.513f, 0.513f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
		childAnimator.Play();

    ResolveParentInfo(ParentsInfo, element);
    element.Play();
    return element;
}public CompositionSequence CreateCompositionanimation_smoke_600(){
    CompositionSequence element = CompositionSequence.Create();
    float duration = 2f;
    element.duration = duration;
    	element.width = 806;
    	element.height = 872;
    	element.cyclic = true;
    CompositionElement childElement = null;
    Animator childAnimator = null;
    float z = -1;

    Dictionary<string, string> ParentsInfo = new Dictionary<string, string>();
		childElement = CreateCompositionItem("gui/zoom/gray_smoke_[01-39]", "gray_smoke_01_39_2", ParentsInfo, 43, 80);
    	childElement.name = "gray_smoke_01_39_2";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		// Same 39-frame, 10 × 4 sheet at 24 FPS as the round frame's smoke, so one pass again
		// lasts 1.625 s.
		childElement.framesCount = 39;
		childElement.autoPlayType = ChangeType.StartToEndCycled;
		childElement.FPS = 24f;
		childElement.colsCount = 10;
		childElement.rowsCount = 4;
		childElement.FitToFrame();
		childElement.hotSpot = new Vector2(21.5f, 40f);
		childElement.Resize();
		childElement.pos = new Vector2(780.5f, 666f);
		// Tilts the plume by 5.751 degrees around its hot spot at the frame centre (21.5, 40).
		childElement.angle = 5.751f;
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1.625f);
		childAnimator.Play();

		// The red sheet has 32 frames in a 4 × 8 grid of exactly 32 cells. At 24 FPS, one pass
		// lasts 32 / 24 ≈ 1.333 s.
		childElement = CreateCompositionItem("gui/zoom/red_smoke_[01-32]", "red_smoke_01_32_1", ParentsInfo, 147, 18);
    	childElement.name = "red_smoke_01_32_1";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.framesCount = 32;
		childElement.autoPlayType = ChangeType.StartToEndCycled;
		childElement.FPS = 24f;
		childElement.colsCount = 4;
		childElement.rowsCount = 8;
		childElement.hotSpot = new Vector2(73.5f, 9f);
    	childElement.Resize();
		childElement.pos = new Vector2(44f, 610.5f);
		// A turn of −89.741 degrees stands the 147×18 strip almost upright around its centre hot
		// spot (73.5, 9).
		childElement.angle = -89.741f;
		childAnimator = childElement.gameObject.GetComponent<Animator>();
				// The lifetime 0.667 to 2 s spans 1.333 s, one pass of the 32 frames. It ends
				// exactly at the group's 2 s duration.
				childAnimator.SetLifeTime(0.667f, 2f);
		childAnimator.Play();

    ResolveParentInfo(ParentsInfo, element);
    element.Play();
    return element;
}	private void ShowWideWindowAnimation () {
		var animation = CreateCompositionWINDOWS_896_672 ();
	    animation.transform.parent = m_zoom.gameObject.transform;
	    
	    animation.name = "window_animation";
	    // Half the 1102×812 size gives a centre hot spot of (551, 406).
	    animation.hotSpot = new Vector2 (animation.width / 2.0f, animation.height / 2.0f);
	    // The position works out to (974, 538).
	    animation.pos = new Vector2 (980-6, 786-248);
	    animation.CorrectChildPosForHotSpot ();
	    animation.z = -905;
        animation.manualUpdate = false;
}

/// <summary>
/// Builds the wide frame: a cyclic 1102×812 sequence lasting 2 s with a nested smoke group, the
/// window picture and the nested mechanism, in that order.
/// </summary>
public CompositionSequence CreateCompositionWINDOWS_896_672(){
    CompositionSequence element = CompositionSequence.Create();
    float duration = 2f;
    element.duration = duration;
    	element.width = 1102;
    	element.height = 812;
    	element.cyclic = true;
    CompositionElement childElement = null;
    Animator childAnimator = null;
    float z = -1;

    Dictionary<string, string> ParentsInfo = new Dictionary<string, string>();
		// The smoke group shares the frame's 1102×812 size, so centring both its hot spot and
		// position at (551, 406) aligns it with the frame.
		childElement = CreateCompositionaniamtion_smoke_896();
    	childElement.name = "aniamtion_smoke_896_7";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(551f, 406f);
		childElement.pos = new Vector2(551f, 406f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 2f);
		childAnimator.Play();

		// The window picture is sized to the full sequence and centred on it, like the other
		// layouts' window children.
		childElement = CreateCompositionItem("gui/zoom/WINDOWS_896_672", "WINDOWS_896_672_6", ParentsInfo, 1102, 812);
    	childElement.name = "WINDOWS_896_672_6";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(551f, 406f);
    	childElement.Resize();
		childElement.pos = new Vector2(551f, 406f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 2f);
		childAnimator.Play();

		// Here the mechanism has the same size as the frame, so its position equals its hot spot
		// and it lines up with the frame directly.
		childElement = CreateCompositionanim_mechanism_wide();
    	childElement.name = "anim_mechanism_5";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(551f, 406f);
		childElement.pos = new Vector2(551f, 406f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
		childAnimator.Play();

    ResolveParentInfo(ParentsInfo, element);
    // As in CreateAnim, the following cast of the last child to CompositionSequence depends on the
    // mechanism remaining the final child built in this method.
    element.Play();
    ((CompositionSequence)childElement).animator.m_lifeTimeDefined = false;
    return element;
}public CompositionSequence CreateCompositionanim_mechanism_wide(){
    CompositionSequence element = CompositionSequence.Create();
    float duration = 1f;
    element.duration = duration;
    	element.width = 1102;
    	element.height = 812;
    	element.cyclic = true;
    CompositionElement childElement = null;
    Animator childAnimator = null;
    float z = -1;

    Dictionary<string, string> ParentsInfo = new Dictionary<string, string>();
		// This is the same NAKLADKA_2 → PORHEN_3 → VAL_4 chain, set up before the children that
		// depend on it.
		ParentsInfo.Add ("PORHEN_3", "NAKLADKA_2");
		ParentsInfo.Add ("VAL_4", "PORHEN_3");

		childElement = CreateCompositionItem("gui/zoom/HESTERNIA_2", "HESTERNIA_2_6", ParentsInfo, 42, 42);
    	childElement.name = "HESTERNIA_2_6";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(21f, 21f);
    	childElement.Resize();
		childElement.pos = new Vector2(1019f, 407f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, -360f);
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/HESTERNIA_1", "HESTERNIA_1_5", ParentsInfo, 52, 52);
    	childElement.name = "HESTERNIA_1_5";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(26f, 26f);
    	childElement.Resize();
		childElement.pos = new Vector2(1031f, 442f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, 360f);
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/VAL", "VAL_4", ParentsInfo, 20, 76);
    	childElement.name = "VAL_4";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(9.75f, 75.5f);
    	childElement.Resize();
		childElement.pos = new Vector2(9.75f, 787.5f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
// These are the same VAL_4 y keys as the tall mechanism: from 787.5 to 794.536, down to 770.949,
// and back to 787.5.
childAnimator.SetKey (Animator.Trace.Position, 0f, new Vector2(9.75f, 787.5f));
childAnimator.SetKey (Animator.Trace.Position, 0.05f, new Vector2(9.75f, 792.523f));
childAnimator.SetKey (Animator.Trace.Position, 0.117f, new Vector2(9.75f, 794.536f));
childAnimator.SetKey (Animator.Trace.Position, 0.25f, new Vector2(9.75f, 793.996f));
childAnimator.SetKey (Animator.Trace.Position, 0.367f, new Vector2(9.75f, 789.27f));
childAnimator.SetKey (Animator.Trace.Position, 0.5f, new Vector2(9.75f, 778.5f));
childAnimator.SetKey (Animator.Trace.Position, 0.617f, new Vector2(9.75f, 772.496f));
childAnimator.SetKey (Animator.Trace.Position, 0.683f, new Vector2(9.75f, 770.949f));
childAnimator.SetKey (Animator.Trace.Position, 0.75f, new Vector2(9.75f, 771.004f));
childAnimator.SetKey (Animator.Trace.Position, 0.817f, new Vector2(9.75f, 773.001f));
childAnimator.SetKey (Animator.Trace.Position, 0.883f, new Vector2(9.75f, 778.99f));
childAnimator.SetKey (Animator.Trace.Position, 1f, new Vector2(9.75f, 787.5f));
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/PORHEN", "PORHEN_3", ParentsInfo, 20, 52);
    	childElement.name = "PORHEN_3";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(7.5f, 37f);
    	childElement.Resize();
		childElement.pos = new Vector2(35.5f, 790.0f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
// These are the same small PORHEN_3 swings as the tall mechanism, with a minimum of −6.967 degrees
// at 0.367 s.
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.117f, -0.867f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.25f, -4f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.367f, -6.967f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.5f, -2f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.617f, -2.947f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.75f, -0.6f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.883f, 0.62f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, 0f);
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/NAKLADKA", "NAKLADKA_2", ParentsInfo, 48, 34);
    	childElement.name = "NAKLADKA_2";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(10.5f, 24.5f);
    	childElement.Resize();
		childElement.pos = new Vector2(990.5f, 530.5f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
// This is the same −12 degree swing at 0.5 s as the tall mechanism.
childAnimator.SetKey (Animator.Trace.Rotation, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Rotation, 0.5f, -12f);
childAnimator.SetKey (Animator.Trace.Rotation, 1f, 0f);
		childAnimator.Play();

		childElement = CreateCompositionlight_wide();
    	childElement.name = "light_1";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(551f, 406f);
		childElement.pos = new Vector2(551f, 406f);
		// The starting opacity is practically zero and agrees with the first opacity key of 0, as
		// in the other two mechanisms.
		childElement.opacity = 3.2339123E-08f;
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
childAnimator.SetKey (Animator.Trace.Opacity, 0f, 0f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.17f, 0.36f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.25f, 0.34f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.451f, 0.66f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.57f, 0.464f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.607f, 0.507f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.761f, 0.127f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.812f, 0.239f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.864f, 0f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.915f, 0.049f);
childAnimator.SetKey (Animator.Trace.Opacity, 0.967f, 0f);
		childAnimator.Play();

    ResolveParentInfo(ParentsInfo, element);
    element.Play();
    return element;
}public CompositionSequence CreateCompositionlight_wide(){
    CompositionSequence element = CompositionSequence.Create();
    float duration = 1f;
    element.duration = duration;
    	element.width = 1102;
    	element.height = 812;
    	element.cyclic = true;
    CompositionElement childElement = null;
    Animator childAnimator = null;
    float z = -1;

    Dictionary<string, string> ParentsInfo = new Dictionary<string, string>();
		childElement = CreateCompositionItem("gui/zoom/ligth_glow_red", "ligth_glow_red_2", ParentsInfo, 40, 40);
    	childElement.name = "ligth_glow_red_2";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(20f, 20f);
    	childElement.Resize();
		childElement.pos = new Vector2(944.75f, 698f);
		childElement.scale = new Vector2(0.713f, 0.713f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/ligth_glow_red", "ligth_glow_red_1", ParentsInfo, 40, 40);
    	childElement.name = "ligth_glow_red_1";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.hotSpot = new Vector2(20f, 20f);
    	childElement.Resize();
		childElement.pos = new Vector2(981.5f, 678.75f);
		childElement.scale = new Vector2(0.513f, 0.513f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		childAnimator.SetLifeTime(0f, 1f);
		childAnimator.Play();

    ResolveParentInfo(ParentsInfo, element);
    element.Play();
    return element;
}public CompositionSequence CreateCompositionaniamtion_smoke_896(){
    CompositionSequence element = CompositionSequence.Create();
    float duration = 2f;
    element.duration = duration;
    	element.width = 1102;
    	element.height = 812;
    	element.cyclic = true;
    CompositionElement childElement = null;
    Animator childAnimator = null;
    float z = -1;

    Dictionary<string, string> ParentsInfo = new Dictionary<string, string>();
		childElement = CreateCompositionItem("gui/zoom/red_smoke_[01-32]", "red_smoke_01_32_2", ParentsInfo, 147, 18);
    	childElement.name = "red_smoke_01_32_2";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.framesCount = 32;
		childElement.autoPlayType = ChangeType.StartToEndCycled;
		childElement.FPS = 24f;
		childElement.colsCount = 4;
		childElement.rowsCount = 8;
		childElement.hotSpot = new Vector2(73.5f, 9f);
    	childElement.Resize();
		// The red strip sits near the top of the frame, at y 40.5, with no rotation, unlike the
		// tall group's nearly upright strip.
		childElement.pos = new Vector2(778.5f, 40.5f);
		childAnimator = childElement.gameObject.GetComponent<Animator>();
				// The same 0.667 to 2 s lifetime covers one 1.333 s pass of the 32-frame sheet and
				// ends at the 2 s duration.
				childAnimator.SetLifeTime(0.667f, 2f);
		childAnimator.Play();

		childElement = CreateCompositionItem("gui/zoom/gray_smoke_[01-39]", "gray_smoke_01_39_1", ParentsInfo, 43, 80);
    	childElement.name = "gray_smoke_01_39_1";
 		childElement.transform.parent = element.transform;
 		childElement.z = z;
 		z -= childElement.GetObjects<CompositionElement>(true).Count + 1;
		childElement.framesCount = 39;
		childElement.autoPlayType = ChangeType.StartToEndCycled;
		childElement.FPS = 24f;
		childElement.colsCount = 10;
		childElement.rowsCount = 4;
		childElement.FitToFrame();
		// This gray plume's hot spot (12.5, 1) lies near the frame's top edge rather than at its
		// centre (21.5, 40) as in the other gray smokes. The 13.308 degree angle therefore pivots
		// around that point.
		childElement.hotSpot = new Vector2(12.5f, 1f);
		childElement.Resize();
		childElement.pos = new Vector2(1063f, 558.5f);
		childElement.angle = 13.308f;
		childAnimator = childElement.gameObject.GetComponent<Animator>();
		// The lifetime matches one 1.625 s pass of the 39-frame sheet at 24 FPS, inside the
		// group's 2 s cycle.
		childAnimator.SetLifeTime(0f, 1.625f);
		childAnimator.Play();

    ResolveParentInfo(ParentsInfo, element);
    element.Play();
    return element;
}
    #endregion
}
