using UnityEngine;

/// <summary>
/// Button over the selected boss's HP bar; the boss view shows it and the bar places it.
/// </summary>
public class HUDSelectBtn : MonoBehaviour
{
}
