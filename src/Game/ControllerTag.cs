/*
 * Two tags: PcController is 0 and EnemyController is 1.
 */
namespace Game
{
    public enum ControllerTag
    {
        PcController,
        EnemyController
    }
}
