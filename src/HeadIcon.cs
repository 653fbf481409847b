using UnityEngine;

/// <summary>
/// Round head portrait of a hero or a monster, loaded from Texture/Icon. BossSprite marks a boss.
/// </summary>
public class HeadIcon : MonoBehaviour
{
    public enum IconType
    {
        Hero,
        Enemy,
    }

    public UITexture m_Texture;
    public UIButton button;
    public UISprite BossSprite;

    /// <summary>
    /// iconName is a name under Texture/Icon.
    /// </summary>
    public void Init(string iconName)
    {
        m_Texture.mainTexture = Resources.Load("Texture/Icon/" + iconName, typeof(Texture)) as Texture;
    }

    /// <summary>
    /// id is a hero (skin) ID for Hero and a monster table key for Enemy.
    /// </summary>
    public void Init(IconType type, int id)
    {
        string iconName;
        if (type == IconType.Hero)
        {
            iconName = CommonData.Instance.mHeroTable.GetValue<string>(id, "HeroDataCardIconName");
        }
        else
        {
            iconName = CommonData.Instance.mMonsterTable.GetValue<string>(id, "Icon");
        }
        Init(iconName);
    }
}
