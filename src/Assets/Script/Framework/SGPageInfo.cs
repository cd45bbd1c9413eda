using System.Collections.Generic;

// One page of the strategy guide as read from the guide file: its text and the pictures shown with it.
public class SGPageInfo
{
    public string text = string.Empty;
    public List<string> imageNames = new List<string>();
}
