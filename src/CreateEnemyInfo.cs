/// <summary>
/// An enemy waiting in the spawn queue with its attribute rate.
/// </summary>
public class CreateEnemyInfo
{
    public Game.EnemyInfo _pEnemyInfo;
    public float _fAttrRate;

    public CreateEnemyInfo(Game.EnemyInfo enemyInfo, float attrRate)
    {
        _pEnemyInfo = enemyInfo;
        _fAttrRate = attrRate;
    }
}
