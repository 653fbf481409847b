/// <summary>
/// State of one guild rank icon in UIGuildRankIcon's list.
/// </summary>
public enum EguildRankIconState
{
    canNotBuy,
    canBuy,
    have,
}
