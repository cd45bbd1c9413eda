/*
 * Builds one button per chapter in dictionary enumeration order, stacked down from TOP and centred
 * on the screen. Each button's click hides this element and asks the nearest StrategyGuideScreen
 * above it to show the chapter's first page number.
 */
using System.Collections.Generic;
using UnityEngine;

// The strategy guide's contents: a button a chapter; a click hides the contents and opens the guide at the chapter's first page.
public class SGChapters : GameElement
{
    const float BUTTON_WIDTH = 700;
    const float BUTTON_HEIGHT = 70;
    const float TOP = 800;

    public bool isShowd
    {
        get { return visible; }
    }

    public void Init(Dictionary<string, int> chapters)
    {
        StrategyGuideScreen screen = null;
        // Searches this object first, then its ancestors, and stops at the first
        // StrategyGuideScreen found.
        for (Transform t = transform; t != null && screen == null; t = t.parent)
        {
            screen = t.GetComponent<StrategyGuideScreen>();
        }

        float y = TOP;
        foreach (KeyValuePair<string, int> chapter in chapters)
        {
            // Copied into a per-iteration local so that each click handler keeps its own chapter's
            // page.
            int firstPage = chapter.Value;
            TextButton button = TextButton.Create(chapter.Key, null, WebPTexturesCache.GetTextureEx("gui/strategy_guide/chapter"), new Vector2(BUTTON_WIDTH, BUTTON_HEIGHT));
            button.m_text.text = chapter.Key;
            button.transform.parent = transform;
            button.transform.position = new Vector3((App.ScreenWidth - BUTTON_WIDTH) / 2, y, transform.position.z - 1);
            button.onMouseClick += a =>
            {
                Hide();
                screen.ShowPage(firstPage);
            };
            // Rows are 105 apart, so three chapters sit at y 800, 695 and 590.
            y -= BUTTON_HEIGHT * 1.5f;
        }
    }
}
