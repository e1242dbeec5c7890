/// <summary>
/// Index into CanvasBehaviour's menu list.
/// </summary>
public enum MenuType
{
    Main,
    Pause,
    Death,
    PauseMenu
}
