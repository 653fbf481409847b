/*
 * Steers a character along a waypoint route toward a position supplied by a delegate, and plans
 * only when the current route runs out. On a replan, Behavior fetches a fresh target and calls
 * SetPathToTarget, which adds either a direct waypoint or runs A* into tempLong. A* output is fed
 * into vRoute in short pieces. AICommon.Seek follows vRoute on every tick. Subclasses change when
 * to replan and how the route is built.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace States {
	public class StateSeekStatic : StateMachine.State {
		/// <summary>
		/// The delegate may fill the grid argument, and a non-null grid is then used as the end
		/// tile as-is.
		/// </summary>
		public delegate Vector3 _delegate(ref Grid grid);
		const float probe = 3f;

		protected CharAI data;
		public _delegate GetTargetPosition;
		protected BetterList<Vector3> vRoute;
		protected BetterList<Vector3> tempLong;

		protected Vector3 target = Vector3.zero;
		/// <summary>
		/// Index into tempLong for the next short piece, where -1 means no long path remains.
		/// </summary>
		protected int stIdx = -1;
		protected Grid targetGrid;

		/// <summary>
		/// True when Behavior ran without a target. In that case SetPathToTarget accepts a blocked
		/// or other-zone end tile and asks A* not to set an end path.
		/// </summary>
		public bool FindingDoor = false;
		/// <summary>
		/// Starts as an empty delegate, so Enter can call it without a null check.
		/// </summary>
		public Action enter;

		public StateSeekStatic(Action Condition, CharAI data, StateSeekStatic._delegate GetTargetPosition, BetterList<Vector3> vRoute, BetterList<Vector3> tempLong) {
			this.Condition = Condition;
			this.data = data;
			this.GetTargetPosition = GetTargetPosition;
			this.vRoute = vRoute;
			this.tempLong = tempLong;
			enter = delegate { };
		}

		#region State Members
		public Action End { get; protected set; }

		public Action Condition { get; private set; }

		private bool CheckInOtherRoomByHeight() {
			if (data.Target == null)
				return false;

			bool wrongGridHeight = TELRIRELMainController.Instance.CheckInOtherRoomByHeight(data.Target.Position, data.m_CharControl.Position);
			if(wrongGridHeight) {
				DebugFight.LogWarning("Warning !! " + data.Target.UnityTransform.name + " is being GIVE UP by pathfind AI for Height Check !");
			}

			return wrongGridHeight;
		}

		
		public virtual void Behavior() {
			if (NeedSetPath()) {
				FindingDoor = false;
				FindingDoor = data.Target == null;
				targetGrid = null;
				// targetGrid was cleared just before this call, so only a grid the delegate
				// supplies now counts.
				target = GetTargetPosition(ref targetGrid);
				SetPathToTarget();
			}

			AICommon.Seek(vRoute, data.m_CharControl, TELRIRELMainController.Instance.GridSystem);
		}

		public void Enter() {
			enter();
		}

		public void Leave() {
			// Drops the route and zeroes steering so the character stops when another state takes
			// over.
			ClearAIList();
			data.SetAIDirectionVec(Vector3.zero);
		}
		#endregion

		//collider change too fast during animation Emo 3 ,4 make AI replan
		protected bool vRouteSizeZero() {
			// An empty vRoute only means "replan" when tempLong has nothing more to hand out.
			// Otherwise the next short piece is loaded into vRoute and seeking continues.
			if (vRoute.size == 0) {
				if (stIdx < 0)
					return true;
				
				if (!Pathfind.GetNextShortPath(TELRIRELMainController.Instance.GridSystem, tempLong, vRoute, ref stIdx, data.Owner.Position))
					return true;
			}
			return false;
		}

		protected void ClearAIList () {
			AICommon.BlockHandle(vRoute);
			AICommon.BlockHandle(tempLong);
			
			// With stIdx at -1, the next empty vRoute makes Behavior replan.
			stIdx = -1;
		}


		protected virtual bool NeedSetPath() {
			if (vRouteSizeZero())
				return true;

			return false;
		}

		#region getEd

		/// <summary>
		/// If the target tile is missing, this gives null. If it is blocked or in another zone, this
		/// tries neighbour 2 and then its neighbour 0, then neighbour 0 and then its neighbour 2.
		/// The result can still be blocked, so callers check IsEmpty.
		/// </summary>
		Grid GetEdGrid(int stZone) {
			// A tile supplied by GetTargetPosition takes priority over every fallback below.
			if (targetGrid != null)
				return targetGrid;

			Grid tmp = null;
			var edTmp = tmp = TELRIRELMainController.Instance.GridSystem.GetGrid(target);
			if (edTmp == null)
				return null;
			if (tmp == null || !tmp.IsEmpty || ((tmp.zone != stZone) && edTmp.NeighboursIndex[2] != -1)) {
				tmp = edTmp.Neighbours[2];
				if (!tmp.IsEmpty || ((tmp.zone != stZone) && tmp.NeighboursIndex[0] != -1))
					tmp = tmp.Neighbours[0];
			}

			if (tmp == null || !tmp.IsEmpty || ((tmp.zone != stZone) && edTmp.NeighboursIndex[0] != -1)) {
				tmp = edTmp.Neighbours[0];
				if (!tmp.IsEmpty || ((tmp.zone != stZone) && tmp.NeighboursIndex[2] != -1))
					tmp = tmp.Neighbours[2];
			}
			
			return tmp;
		}

		
		#endregion

		protected virtual void SetPathToTarget() {
			ClearAIList();

			// The lists are already cleared, so a character that can't move ends up with an empty
			// route and tries again next tick.
			if (!data.m_CharControl.EnabledMove)
				return;

			Grid edGrid;
			Grid stGrid = TELRIRELMainController.Instance.GridSystem.GetGrid(data.m_CharControl.Position);

			edGrid = stGrid != null ? GetEdGrid(stGrid.zone) : null;

			if (stGrid == null || edGrid == null) {
				return;
			}

			// With a target, a blocked end tile, or a start tile in another zone, means no route.
			// Without a target, both checks are skipped.
			if (!FindingDoor) {
				if (!edGrid.IsEmpty) {
					return;
				}
			}

			if (!stGrid.IsEmpty) {
				// Standing in a blocked tile, the only waypoint is that tile's PathFindPos, and
				// planning resumes once that waypoint is used up.
				vRoute.Add(data.m_CharControl.grid.PathFindPos);
			} else {
				// neu chua tim ra duong toi cua
				if (!FindingDoor) {
					if (stGrid.zone != edGrid.zone) {
						return;
					}
				}

				// khong bi chan duong thang den dich
				if (!TELRIRELMainController.Instance.GridSystem.HaveObstacle(data.m_CharControl.Position, target)) {
					vRoute.Add(target);
				} else {
					// A* runs only when the controller allows it. Otherwise the route stays empty
					// and planning repeats on the next tick.
					if (TELRIRELMainController.Instance.CanDoPathfind) {
						PathfindRoute(data.m_CharControl.Position, !FindingDoor);
					}
				}
			}
		}

		protected void PathfindRoute(Vector3 startPosition, bool setEndPath) {
			Pathfind.AStarPathFind(startPosition,
									target,
									TELRIRELMainController.Instance.GridSystem,
									tempLong,
									vRoute,
									setEndPath);
			// An empty tempLong gives -1 here, which vRouteSizeZero treats as no long path.
			stIdx = tempLong.size - 1;
			//remove the instance towards it
			if (vRoute.size > 0 && vRoute[0] == data.Owner.Position)
				vRoute.RemoveAt(0);

			// If A* left vRoute empty, the first short piece is pulled from tempLong at once, so
			// Seek has something to follow.
			if (vRoute.size == 0)
				Pathfind.GetNextShortPath(TELRIRELMainController.Instance.GridSystem, tempLong, vRoute, ref stIdx, data.Owner.Position);
		}

		#region AI_header
		private Vector3 nextPos = Vector3.zero;

		/// <summary>
		/// Looks 1 unit ahead along Face. For each other monster in front whose horizontal distance
		/// to that point is within both collider radii plus 1, nextPos moves sideways to that
		/// monster's side at that distance. Returns whether any shift happened.
		/// </summary>
		private bool ObstacleAvoid() {
			bool collisionAvoided = false;

			var target = data.m_CharControl;
			var targets = TELRIRELMainController.Instance.Monsters;

			nextPos = target.Position + 1f * target.Face;

			for (int i = 0; i < targets.Count; i++) {
				if (target == targets[i])
					continue;

				if (Vector3.Dot((targets[i].Position - target.Position).normalized, target.Face) < 0)
					continue;

				float distance = target.ColliderRadius + targets[i].ColliderRadius + 1f;

				Vector3 difference = targets[i].Position - nextPos;
				difference.y = 0f;

				if (difference.sqrMagnitude > (distance * distance))
					continue;

				nextPos = targets[i].Position + Vector3.Cross(Vector3.up, (nextPos - target.Position).normalized) * distance;
				collisionAvoided = true;
			}

			return collisionAvoided;
		}

		int count = 0;
		Vector3 separation;
		/// <summary>
		/// Sums unit vectors pointing away from units within 5 horizontal units, weighted by (25 -
		/// d²) / 25. For example, a unit 3 away contributes 16/25 = 0.64 and one at 5 contributes
		/// 0. count holds how many contributed.
		/// </summary>
		private void Boids(List<IController> unit) {
			count = 0;
			separation = Vector3.zero;
			var target = data.m_CharControl;

			for (int i = 0; i < unit.Count; i++) {
				if (target == unit[i] as CharController)
					continue;

				Vector3 _separation = target.Position - unit[i].Position;
				_separation.y = 0f;
				float distance = _separation.sqrMagnitude;
				float threshold = 5;
				threshold *= threshold;
				if (distance > threshold)
					continue;
				_separation.Normalize();
				separation += _separation * (threshold - distance) / threshold;

				count++;
			}
		}
		#endregion

		/// <summary>
		/// Drops the current route so the next Behavior call plans a new one.
		/// </summary>
		public void BlockHandle() {
			ClearAIList();
		}
	}
}
