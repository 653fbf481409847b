/*
 * Dodge state for character AI: the first Behavior call tries to start a dodge toward a position
 * from the GetTargetPosition delegate, and later calls wait for the dodge animation to end before
 * marking the state done. Enter clears both flags so the state can be used again. The route and
 * scratch lists are buffers supplied by the owner and reused across dodges.
 */
using UnityEngine;

namespace States
{

public class StatDodge : StateMachine.State
{
    public delegate Vector3 _delegate(ref Grid grid);
    public _delegate GetTargetPosition;
    BetterList<Vector3> vRoute;
    BetterList<Vector3> tempLong;
    CharAI data;
    public System.Action Condition { get; private set; }
    public System.Action End { get; protected set; }
    public StatDodge(System.Action Condition, CharAI data, _delegate GetTargetPosition, BetterList<Vector3> vRoute, BetterList<Vector3> tempLong)
    {
        this.Condition = Condition;
        this.data = data;
        this.GetTargetPosition = GetTargetPosition;
        this.vRoute = vRoute;
        this.tempLong = tempLong;
    }
    bool start = false;

    void StartDodge()
    {
        if (!data.m_CharControl.CanDodge) return;
        // start is set before any other check, so an attempt that gives up still counts as
        // started, and Behavior marks the state done on its next call because no dodge animation
        // is playing.
        start = true;
        Grid destGrid = null;
        Vector3 target = GetTargetPosition(ref destGrid);
        Vector3 realTarget;

        Grid testGrid = TELRIRELMainController.Instance.GridSystem.GetGrid(data.m_CharControl.Position);
        if (testGrid == null) return;
        Grid targetGrid = TELRIRELMainController.Instance.GridSystem.GetGrid(target);
        if (targetGrid == null) return;
        if (!targetGrid.IsEmpty) return;

        // 移动到目标问题
        if (!testGrid.IsEmpty)
        {
            // When the character's own cell is occupied, it faces that grid's PathFindPos instead
            // of the target.
            realTarget = data.m_CharControl.grid.PathFindPos;
        }
        else
        {
            // Otherwise both cells must share a zone; the target is used directly when the
            // straight line is clear, else the first A* waypoint, and the dodge gives up if no
            // route is found.
            if (testGrid.zone != targetGrid.zone) return;
            if (!TELRIRELMainController.Instance.GridSystem.HaveObstacle(data.m_CharControl.Position, target))
            {
                realTarget = target;
            }
            else
            {
                vRoute.Clear();
                Pathfind.AStarPathFind(data.m_CharControl.Position, target, TELRIRELMainController.Instance.GridSystem, tempLong, vRoute);
                if (vRoute.size == 0) return;
                realTarget = vRoute[0];
            }
        }

        data.SetAIDirectionVec(Vector3.zero);
        Vector3 dir = realTarget - data.m_CharControl.Position;
        data.m_CharControl.Face = dir == Vector3.zero ? data.m_CharControl.Face : dir;
        data.m_CharControl.DoDodge();
    }
    public bool done { get; private set; }
    public virtual void Behavior()
    {
        if (done) return;
        if (start)
        {
            if (!data.m_CharControl.CharAnimation.IsPlayingDodge)
            {
                done = true;
            }
            return;
        }
        StartDodge(); 
    }
    public void Enter()
    {
        start = false;
        done = false;
    }
    public void Leave()
    {
        vRoute.Clear();
    }
}

}
