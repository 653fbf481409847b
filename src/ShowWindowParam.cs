using System;

/// <summary>
/// Flags for CUIManager.ShowWindow: which of mask, back button, top frame and menu a window shows,
/// whether it holds 3D content, and whether it starts menu blocking. The flags after eAll are named
/// by callers but read by no branch of CUIManager.
/// </summary>
[Flags]
public enum ShowWindowParam
{
    eNone = 0,
    eMask = 1 << 0,
    eBack = 1 << 1,
    eTopframe = 1 << 2,
    eMenu = 1 << 3,
    eHas3DObject = 1 << 4,
    eBlockMenu = 1 << 5,
    eHideBackWindow = 1 << 6,
    eAll = eMask | eBack | eTopframe | eMenu,
    SHOW_WITH_KEEP = 1 << 7,
    ALL_HIDE = 1 << 8,
    AddStackUI = 1 << 9,
    AddToBack = 1 << 10,
    BattleFestival = 1 << 11,
    DisableCollider = 1 << 12,
    HideMainWindow = 1 << 13,
    LoadNow = 1 << 14,
    NotScale = 1 << 15,
    PushStack = 1 << 16,
    ShowLastUINow = 1 << 17,
}
