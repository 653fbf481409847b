using UnityEngine;

/// <summary>
/// One line of the PVP ranking: head icon, name, place and rank.
/// </summary>
public class PVPRankPart : MonoBehaviour
{
    public HeadIcon Icon;
    public UILabel Name;
    public UILabel Place;
    public UILabel Rank;

    public void Init(string iconName, string name, string place, string rank)
    {
        Icon.Init(iconName);
        Name.text = name;
        Place.text = place;
        Rank.text = rank;
    }
}
