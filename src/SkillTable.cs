// ==============================================
// 技能相關控制
// ==============================================
public struct SkillTable
{
	/// <summary>
	/// Read and written through the ID property, whose setter is private, so only Init assigns it.
	/// </summary>
	private int id; //ID
	public int[] EffectIDs; //傷害ID的陣列

	public void Init(int id, int effect1, int effect2, int effect3, int effect4, int effect5)
	{
		// Each Init allocates a new five-slot array, with effect1 to effect5 at indices 0 to 4. A
		// default struct has a null EffectIDs.
		EffectIDs = new int[5];
		ID = id;
		EffectIDs[0] = effect1;
		EffectIDs[1] = effect2;
		EffectIDs[2] = effect3;
		EffectIDs[3] = effect4;
		EffectIDs[4] = effect5;
	}

	public int ID
	{
		get { return this.id; }
		private set { this.id = value; }
	}
}
