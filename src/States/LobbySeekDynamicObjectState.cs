/*
 * A state-machine state that steers a lobby character toward a target that can move. Behavior is
 * meant to run repeatedly: it reads the target through GetTargetPosition, replans when the target
 * moved or the route ran out, then advances along vRoute via AICommon.Seek. Paths have two layers:
 * tempLong holds the full A* path, vRoute the short segment being walked, and stIdx tracks
 * progress through tempLong. Enter resets the result flags; Leave runs the leave callback once and
 * clears both lists.
 */
using UnityEngine;


namespace States
{
    public class LobbySeekDynamicObjectState : StateMachine.State
    {
        GridSystem gridSystem;
        System.Action enter;
        public System.Action leave;
        bool foundTarget = false;
        bool cannotFindTarget = false;
        public delegate Vector3 _delegate();
        public _delegate GetTargetPosition;
        iAI data;

        /// <summary>
        /// Starts at zero, and stIdx starts at -1, so the first Behavior call always plans a path.
        /// </summary>
        protected Vector3 target = Vector3.zero;
        protected BetterList<Vector3> vRoute;
        protected BetterList<Vector3> tempLong;
        /// <summary>
        /// A value of -1 means there is no long path to draw segments from; ClearAIList resets it.
        /// </summary>
        int stIdx = -1;


        public LobbySeekDynamicObjectState(System.Action condition, iAI Data, _delegate getTargetPosition, BetterList<Vector3> vroute, BetterList<Vector3> templong, GridSystem GridSystem)
        {
            Condition = condition;
            data = Data;
            GetTargetPosition = getTargetPosition;
            vRoute = vroute;
            tempLong = templong;
            gridSystem = GridSystem;
            enter = delegate()
            {

            };
        }
        public System.Action End { get; protected set; }
        public System.Action Condition { get; private set; }
        public bool FoundTarget
        {
            get
            {
                return foundTarget;
            }
        }
        public bool CannotFindTarget
        {
            get
            {
                return cannotFindTarget;
            }
        }

        bool NeedSetPath()
        {
            return (vRoute.size == 0);
        }

        public virtual void Behavior()
        {
            Vector3 targetPos = GetTargetPosition();

            // Positions are compared in the XZ plane only, so height changes alone never trigger a
            // replan.
            Vector3 targetPos2D = targetPos;
            targetPos2D.y = 0;
            Vector3 target2D = target;
            target2D.y = 0;
            if (NeedToSetPath(targetPos2D, target2D))
            {
                target = targetPos;
                // A failed plan sets cannotFindTarget, but Seek still runs on whatever route
                // remains.
                cannotFindTarget = !SetPathToTarget();
            }


            AICommon.Seek(vRoute, data, gridSystem);
        }
        public void Enter()
        {
            enter();
            foundTarget = false;
            cannotFindTarget = false;
        }
        public void Leave()
        {
            // The callback is nulled after running so it fires once per assignment.
            if (leave != null)
            {
                leave();
                leave = null;
            }
            ClearAIList();
            data.SetAIDirectionVec(Vector3.zero);
            foundTarget = true;
        }

        bool NeedToSetPath(Vector3 currTargetPos2D, Vector3 oldTargetPos2D)
        {
            // A sqrMagnitude over 4 means the target moved more than 2 units. For example, moving
            // 1.5 on x and 1.5 on z gives 4.5, which triggers a replan.
            bool needToSetPath = (((currTargetPos2D - oldTargetPos2D).sqrMagnitude > 4.0f) || (stIdx < 0));
            if (needToSetPath)
            {
                return true;
            }

            // When the current segment is used up, the next one is taken from tempLong. If none
            // remains, a replan is needed.
            needToSetPath = ((vRoute.size == 0) && !Pathfind.GetNextShortPath(gridSystem, tempLong, vRoute, ref stIdx, data.Owner.Position));
            if (needToSetPath)
            {
                return true;
            }
            return false;
        }

        protected void ClearAIList()
        {
            AICommon.BlockHandle(vRoute);
            AICommon.BlockHandle(tempLong);
            stIdx = -1;
        }
        public void BlockHandle()
        {
            ClearAIList();
        }

        bool SetPathToTarget()
        {
            ClearAIList();
            // Fails when either the owner or the target lies outside the grid system.
            Grid Ogrid = gridSystem.GetGrid(data.Owner.Position);
            Grid Tgrid = gridSystem.GetGrid(target);
            if (Ogrid == null || Tgrid == null)
            {
                return false;
            }
            // If the owner stands on an occupied grid, it paths from the nearest findable grid's
            // position with setEndPath false.
            if (!Ogrid.IsEmpty)
            {
                Grid can = data.Owner.GetPathFindNearsetGrid(null);
                if (can == null)
                {
                    return false;
                }
                PathfindRoute(can.PathFindPos, false);
            }
            else
            {
                // Grids in different zones are treated as unreachable.
                if (Ogrid.zone != Tgrid.zone)
                {
                    return false;
                }
                // A clear line adds the target as the only waypoint. stIdx stays -1, so the next
                // Behavior call plans again.
                if (!gridSystem.HaveObstacle(data.Owner.Position, target))
                {
                    vRoute.Add(target);
                }
                else
                {
                    PathfindRoute(data.Owner.Position, true);
                }
            }
            return true;
        }

        void PathfindRoute(Vector3 startPosition, bool setEndPath)
        {
            Pathfind.AStarPathFind(startPosition, target, gridSystem, tempLong, vRoute, setEndPath);
            // Set to the last index of tempLong, the point GetNextShortPath continues from.
            stIdx = tempLong.size - 1;


            // If A* produced no short segment, the first one is pulled from tempLong at once.
            if (vRoute.size == 0)
            {
                Pathfind.GetNextShortPath(gridSystem, tempLong, vRoute, ref stIdx, data.Owner.Position);
            }
        }
    }
}
