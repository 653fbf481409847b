/*
 * Groups fixed Chinese label strings as constants under one class: a title note, four curve-value
 * prompts at 0%, 30%, 60% and 100% of the time, and prompts for shake, bones, the auto button and
 * loading hints. Being const, the values are copied into each referencing call site at compile
 * time.
 */
using UnityEngine;

public class EditorHelperTexts
{
    public const string HelperTextTitle = "重製Offset會將攝影機歸位";
    public const string HelperTextCurve0 = "Curve在時間到達0%時的數值 :";
    public const string HelperTextCurve1 = "Curve在時間到達30%時的數值 :";
    public const string HelperTextCurve2 = "Curve在時間到達60%時的數值 :";
    public const string HelperTextCurve3 = "Curve在時間到達100%時的數值 :";
    public const string HelperTextShakeTime = "震動持續時間 :";
    public const string HelperTextShakeDistance = "最大震動幅度 :";
    public const string HelperTextFixedShakeTimeForReset = "到達多少(次數)會將offset reset :";
    public const string HelperTextShakeLevelMax = "最大震動層級(重複震動時會增加強度) :";
    public const string HelperTextCameraWorldShakeDirection = "震動軸向(正負無相關) :";
    public const string HelperTextDynamicBone = "Lobby內關閉所有的Bone :";
    public const string HelperTextToggleAutoButton = "強制開啟Auto按鈕 :";
    public const string HelperTextLoadingHint = "選擇角色名稱 :";
    public const string HelperTextLoadingHint2 = "以下為程式工作區 :";
}
