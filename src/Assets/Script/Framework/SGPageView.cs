/*
 * Holds one page's text mesh and sprites. LoadResources creates them as children and must run
 * before Init, which positions what it made. The opacity override passes every fade to the images
 * and to the text's material together.
 */
using System.Collections.Generic;
using UnityEngine;

// One page of the strategy guide on screen: its pictures side by side, its text under them; they show, hide and fade together.
public class SGPageView : GameElement
{
    const float TEXT_WIDTH = 1300;
    const float IMAGES_BOTTOM = -40;    // from the page's centre
    const float IMAGES_GAP = 20;
    const float TEXT_TOP = -60;

    private TextMesh m_text;
    private List<Sprite> m_images = new List<Sprite>();

    public void LoadResources(string text, string[] imageNames)
    {
        m_text = TextMeshExtensions.CreateTextMesh(text, "mvboli_40", 10, false, TEXT_WIDTH, "text");
        m_text.transform.parent = transform;
        foreach (string imageName in imageNames)
        {
            Sprite image = Sprite.Create(imageName, null, WebPTexturesCache.GetTextureEx(imageName));
            image.transform.parent = transform;
            m_images.Add(image);
        }
    }

    // lays the page out around its centre
    public void Init()
    {
        // Sums each width plus a gap, then drops the trailing gap: widths 300 and 500 give 840 and
        // a left edge of -410, so the row spans -410 to 410.
        float width = 0;
        foreach (Sprite image in m_images)
        {
            width += image.width + IMAGES_GAP;
        }
        float left = -(width - IMAGES_GAP) / 2;
        foreach (Sprite image in m_images)
        {
            // Sprites made with no hotspot are placed by their bottom left corner, so images rise
            // from IMAGES_BOTTOM, and z -1 keeps them in front of the page.
            image.transform.localPosition = new Vector3(left, IMAGES_BOTTOM, -1);
            left += image.width + IMAGES_GAP;
        }
        m_text.anchor = TextAnchor.UpperCenter;
        m_text.alignment = TextAlignment.Center;
        m_text.transform.localPosition = new Vector3(0, TEXT_TOP, -1);
    }

    public override float opacity
    {
        get { return base.opacity; }
        set
        {
            base.opacity = value;
            foreach (Sprite image in m_images)
            {
                image.opacity = value;
            }
            // The text has no opacity of its own, so its alpha is written into its material
            // colour.
            Renderer r = m_text != null ? m_text.renderer : null;
            if (r != null && r.sharedMaterial != null)
            {
                Color c = r.sharedMaterial.color;
                c.a = value;
                r.sharedMaterial.color = c;
            }
        }
    }
}
