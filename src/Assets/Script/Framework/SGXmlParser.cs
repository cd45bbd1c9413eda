using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// Reads the strategy guide:
// <Localization><strategy_guide><chapter name="..."><page><image>path</image><text>...</text></page>...</chapter>...
// Pages are numbered through all chapters; a chapter is known by the number of its first page.
public class SGXmlParser
{
    // beside the localization file of the language (text/en -> text/en/strategy_guide)
    public const string FILE_NAME = "strategy_guide";

    public static void Parse(XmlNodeList chapters, Dictionary<string, int> chaptersInfo, List<SGPageInfo> pagesInfo)
    {
        foreach (XmlElement chapter in chapters)
        {
            chaptersInfo[chapter.GetAttribute("name")] = pagesInfo.Count;
            foreach (XmlElement page in chapter.SelectNodes("page"))
            {
                SGPageInfo info = new SGPageInfo();
                XmlNode text = page.SelectSingleNode("text");
                if (text != null)
                {
                    info.text = text.InnerText.Trim();
                }
                foreach (XmlElement image in page.SelectNodes("image"))
                {
                    info.imageNames.Add(image.InnerText.Trim());
                }
                pagesInfo.Add(info);
            }
        }
    }

    // the guide shipped with the game's resources
    public void Parse(Dictionary<string, int> chaptersInfo, List<SGPageInfo> pagesInfo)
    {
        TextAsset asset = Resources.Load(Localization.rootDirectory + "/" + FILE_NAME) as TextAsset;
        if (asset == null)
        {
            Debug.LogWarning("no strategy guide " + Localization.rootDirectory + "/" + FILE_NAME);
            return;
        }
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(asset.text);
        Parse(doc.SelectNodes("Localization/strategy_guide/chapter"), chaptersInfo, pagesInfo);
    }
}
