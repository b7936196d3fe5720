/// <summary>
/// Indices into SaveManager.KeysUsed and ButtonsUsed: the feet, the hands, then the
/// confirm / end-turn entry (Space and Start by default).
/// </summary>
public enum MENUCONTROLMAP
{
    CHECK_MARK = 4,
}
