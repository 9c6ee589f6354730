/// <summary>
/// Member names are the localization keys of the notice texts (see NoticeMessage.ShowMessage).
/// </summary>
public enum NoticeMessageId
{
    MUST_UNLOCK,
    NOT_AVAIABLE,
    NOT_ENOUGH_DIAMON,
    NOT_ENOUGH_LIFE
}

public enum PopUpAnimate
{
    MoveToX
}

/// <summary>
/// Side a SettingUI window starts from, off-screen.
/// </summary>
public enum WStartPos
{
    TOP,
    BOTTOM,
    LEFT,
    RIGHT
}

public enum WAnimation
{
    MOVE,
    FADE_MOVE
}
