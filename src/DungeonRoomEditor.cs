using UnityEngine;

/// <summary>
/// 场景编辑器，非v5的场景编辑不使用此文件
/// </summary>
public class DungeonRoomEditor : MonoBehaviour {
}
