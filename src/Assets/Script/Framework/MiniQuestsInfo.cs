// Something in a scene that can be done once GameState readyStateName equals readyStateValue (see GlobalHint).
// A struct, so that equal entries are equal (GlobalHint adds an entry only when the list does not contain it yet).
public struct MiniQuestsInfo
{
    public string objectName;
    public string readyStateName;
    public bool readyStateValue;
}
