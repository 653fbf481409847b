/// <summary>
/// Object pool of HUDTreasureInfo items, capped at 25, allocating one at a time under the inactive
/// treasure HUD folder.
/// </summary>
public class TreasureInfoPool : NewObjectPool<HUDTreasureInfo> {
	protected override void Awake() {
		base.Awake();
		MaxPoolLimit = 25;
        NumToAllocate = 1;
        ParentFolder = TELRIRELMainController.Instance.GameUI.m_base.HUD_Treasure.TreasureInfoInactivated.transform;
	}
}
