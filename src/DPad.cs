/*
 * Holds a gamepad name and the button name bound to each of nine actions, and stores them in
 * PlayerPrefs under one fixed key per value. The constructor takes the first joystick name Unity
 * reports, or clears everything and turns off Use_D_Pad on the TELRIRELMainController instance
 * when no joystick is connected. Add fills one binding at a time, SaveDPad writes the name and
 * every non-empty binding, and LoadDPad reads them back. The static DPadCheck lets callers test
 * for a stored setup before building or loading one.
 */
using System.Text;
using UnityEngine;

public class DPad
{
    /// <summary>
    /// D-Pad按键类型
    /// </summary>
    public enum PadButtonType
    {
        Attack,
        Dodge,
        Skill1,
        Skill2,
        Skill3,
        ChangeMember1,
        ChangeMember2,
        Pause,
        Auto,
        /// <summary>
        /// Attack through Auto take the values 0 to 8, so Count is 9 and equals the number of
        /// bindable actions; ATTACK aliases Attack (0) and NONE aliases Count (9), and Add ignores
        /// both Count and NONE.
        /// </summary>
        Count,
        ATTACK = Attack,
        NONE = Count
    }

    public DPad()
    {
        // Input.GetJoystickNames returns one entry per connected controller; when several are
        // connected, only the first entry's name is kept.
        string[] names = Input.GetJoystickNames();
        if (names.Length == 0)
        {
            // With no controller the instance stays alive but every field is null, so a later
            // SaveDPad writes nothing because of its null-name check.
            TELRIRELMainController.Instance.Use_D_Pad = false;
            Destroy();
            Debug.LogError("D-Pad Error: Cannot find D-Pad!");
        }
        else
        {
            //暂时用第一个手柄名字
            name = names[0];
        }
    }

    #region PlayerPrefs名字
    /// <summary>
    /// Each key pairs with one property below; SaveDPad and LoadDPad must use the same key for the
    /// same property or stored bindings end up on the wrong action.
    /// </summary>
    private static readonly string GamePadName = "Option_DPN";
    private static readonly string GamePadAttackName = "Option_DPAN";
    private static readonly string GamePadDodgeName = "Option_DPDN";
    private static readonly string GamePadSkill1Name = "Option_DPS1N";
    private static readonly string GamePadSkill2Name = "Option_DPS2N";
    private static readonly string GamePadSkill3Name = "Option_DPS3N";
    private static readonly string GamePadChangeMember1Name = "Option_DPCM1N";
    private static readonly string GamePadChangeMember2Name = "Option_DPCM2N";
    private static readonly string GamePadPauseName = "Option_DPPN";
    private static readonly string GamePadAutoName = "Option_DPAutoN";
    #endregion

    /// <summary>
    /// 手柄名字
    /// </summary>
    public string name { get; private set; }

    /// <summary>
    /// 攻击按键
    /// </summary>
    public string attackName { get; private set; }

    /// <summary>
    /// 闪避按键
    /// </summary>
    public string dodgeName { get; private set; }

    /// <summary>
    /// 技能1
    /// </summary>
    public string skill1Name { get; private set; }

    /// <summary>
    /// 技能2
    /// </summary>
    public string skill2Name { get; private set; }

    /// <summary>
    /// 技能3
    /// </summary>
    public string skill3Name { get; private set; }

    public string changeMember1Name { get; private set; }

    public string changeMember2Name { get; private set; }

    public string pauseName { get; private set; }

    public string autoName { get; private set; }

    /// <summary>
    /// 添加DPad按键
    /// </summary>
    /// <param name="type">按键类型</param>
    /// <param name="typeName">按键名字</param>
    public void Add(PadButtonType type, string typeName)
    {
        // A second call with the same type overwrites the earlier binding; the value is only kept
        // in memory until SaveDPad runs.
        switch (type)
        {
            case PadButtonType.Attack:
                attackName = typeName;
                break;

            case PadButtonType.Dodge:
                dodgeName = typeName;
                break;

            case PadButtonType.Skill1:
                skill1Name = typeName;
                break;

            case PadButtonType.Skill2:
                skill2Name = typeName;
                break;

            case PadButtonType.Skill3:
                skill3Name = typeName;
                break;

            case PadButtonType.ChangeMember1:
                changeMember1Name = typeName;
                break;

            case PadButtonType.ChangeMember2:
                changeMember2Name = typeName;
                break;

            case PadButtonType.Pause:
                pauseName = typeName;
                break;

            case PadButtonType.Auto:
                autoName = typeName;
                break;

            // Count and NONE (both 9) land here and leave every binding unchanged.
            default:
                break;
        }
    }

    /// <summary>
    /// D-Pad存档检查
    /// </summary>
    /// <returns>true：有存档；false：无存档</returns>
    public static bool DPadCheck()
    {
        //只检查手柄名字
        if (PlayerPrefs.HasKey(GamePadName))
        {
            // Only the name key is tested, so a stored name with no bindings still counts as a
            // saved setup.
            return true;
        }
        return false;
    }

    /// <summary>
    /// 载入D-Pad存档
    /// </summary>
    /// <returns>true：读取成功；false：无存档</returns>
    public bool LoadDPad()
    {
        //检查是否有存档
        if (!PlayerPrefs.HasKey(GamePadName))
            return false;

        // Reaching here means the name key exists; the stored name replaces the one taken from the
        // connected joystick.
        name = PlayerPrefs.GetString(GamePadName);

        // Each binding is read only when its key exists, so an action with no stored key keeps
        // whatever value it already had, for example one set by Add.
        if (PlayerPrefs.HasKey(GamePadAttackName))
        {
            attackName = PlayerPrefs.GetString(GamePadAttackName);
        }

        if (PlayerPrefs.HasKey(GamePadDodgeName))
        {
            dodgeName = PlayerPrefs.GetString(GamePadDodgeName);
        }

        if (PlayerPrefs.HasKey(GamePadSkill1Name))
        {
            skill1Name = PlayerPrefs.GetString(GamePadSkill1Name);
        }

        if (PlayerPrefs.HasKey(GamePadSkill2Name))
        {
            skill2Name = PlayerPrefs.GetString(GamePadSkill2Name);
        }

        if (PlayerPrefs.HasKey(GamePadSkill3Name))
        {
            skill3Name = PlayerPrefs.GetString(GamePadSkill3Name);
        }

        if (PlayerPrefs.HasKey(GamePadChangeMember1Name))
        {
            changeMember1Name = PlayerPrefs.GetString(GamePadChangeMember1Name);
        }

        if (PlayerPrefs.HasKey(GamePadChangeMember2Name))
        {
            changeMember2Name = PlayerPrefs.GetString(GamePadChangeMember2Name);
        }

        if (PlayerPrefs.HasKey(GamePadPauseName))
        {
            pauseName = PlayerPrefs.GetString(GamePadPauseName);
        }

        if (PlayerPrefs.HasKey(GamePadAutoName))
        {
            autoName = PlayerPrefs.GetString(GamePadAutoName);
        }

        // True means only that a name was stored; any number of bindings, including none, may have
        // been restored.
        return true;
    }

    /// <summary>
    /// 保存到本地
    /// </summary>
    public void SaveDPad()
    {
        // Only null stops the save; an empty name is still written.
        if (name == null)
        {
            return;
        }
        // The name is written first and always, which is the key DPadCheck and LoadDPad depend on.
        PlayerPrefs.SetString(GamePadName, name);
        // Null or empty bindings are skipped, so a value stored earlier under that key stays in
        // PlayerPrefs and LoadDPad will restore it.
        if (!string.IsNullOrEmpty(attackName))
        {
            PlayerPrefs.SetString(GamePadAttackName, attackName);
        }

        if (!string.IsNullOrEmpty(dodgeName))
        {
            PlayerPrefs.SetString(GamePadDodgeName, dodgeName);
        }

        if (!string.IsNullOrEmpty(skill1Name))
        {
            PlayerPrefs.SetString(GamePadSkill1Name, skill1Name);
        }

        if (!string.IsNullOrEmpty(skill2Name))
        {
            PlayerPrefs.SetString(GamePadSkill2Name, skill2Name);
        }

        if (!string.IsNullOrEmpty(skill3Name))
        {
            PlayerPrefs.SetString(GamePadSkill3Name, skill3Name);
        }

        if (!string.IsNullOrEmpty(changeMember1Name))
        {
            PlayerPrefs.SetString(GamePadChangeMember1Name, changeMember1Name);
        }

        if (!string.IsNullOrEmpty(changeMember2Name))
        {
            PlayerPrefs.SetString(GamePadChangeMember2Name, changeMember2Name);
        }

        if (!string.IsNullOrEmpty(pauseName))
        {
            PlayerPrefs.SetString(GamePadPauseName, pauseName);
        }

        if (!string.IsNullOrEmpty(autoName))
        {
            PlayerPrefs.SetString(GamePadAutoName, autoName);
        }
    }

    private void Destroy()
    {
        // Resets the name and all nine bindings to null; used by the constructor when no joystick
        // is found and by the finalizer.
        name = null;
        attackName = null;
        dodgeName = null;
        skill1Name = null;
        skill2Name = null;
        skill3Name = null;
        changeMember1Name = null;
        changeMember2Name = null;
        pauseName = null;
        autoName = null;
    }

    ~DPad()
    {
        // Runs when the garbage collector finalizes the object, so its timing is not tied to any
        // game event.
        Destroy();
    }
}
