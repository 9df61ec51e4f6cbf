/// <summary>
/// Lists the three kinds a popup message can have: error, notice or info.
/// </summary>
public enum PopupMessageType
{
    Error, Notice, Info
}
