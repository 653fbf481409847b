/*
 * Seek state that, when the straight line to the target is clear, walks an arc around the target's
 * position instead of a straight line, and calls End once the route is empty. SetPathToTarget
 * checks the start and end tiles itself and does not use the base end-tile fallbacks. When the
 * line is blocked, it falls back to A*.
 */
using System;
using UnityEngine;

namespace States {
	public class StateCircle : StateSeekStatic {

		public StateCircle(Action Condition,
			CharAI data,
			StateSeekStatic._delegate GetTargetPosition,
			Action End,
			BetterList<Vector3> vRoute,
			BetterList<Vector3> tempLong)
			: base(Condition, data, GetTargetPosition, vRoute, tempLong) {
				this.End = End;
		}

		public override void Behavior() {
			base.Behavior();
			// Runs after this tick's planning and seeking, so End fires on any tick that finishes
			// with no waypoints left.
			if (vRoute.size == 0) {
				End();
			}
		}

		protected override void SetPathToTarget() {
			ClearAIList();
			Grid stGrid = TELRIRELMainController.Instance.GridSystem.GetGrid(data.m_CharControl.Position);
			Grid edGrid = TELRIRELMainController.Instance.GridSystem.GetGrid(target);

			if (stGrid == null || edGrid == null) {
				return;
			}

			if (!edGrid.IsEmpty) {
				return;
			}

			if (!stGrid.IsEmpty) {
				vRoute.Add(data.m_CharControl.grid.PathFindPos);
			} else {
				// neu chua tim ra duong toi cua
				if (stGrid.zone != edGrid.zone) {
					return;
				}

				// khong bi chan duong thang den dich
				if (!TELRIRELMainController.Instance.GridSystem.HaveObstacle(data.m_CharControl.Position, target)) {
					LerpPath(target);
				} else {
					if (TELRIRELMainController.Instance.CanDoPathfind) {
						PathfindRoute(data.m_CharControl.Position, true);
					}
				}
			}
		}

		private void LerpPath(Vector3 end) {
			Vector3 center = data.Target.TargetPosition(data.m_CharControl);
			Vector3 st = data.m_CharControl.Position;
			Vector3 edVec = st - center;
			Vector3 stVec = end - center;
			edVec.y = 0;
			stVec.y = 0;

			float edMag = edVec.magnitude;
			float stMag = stVec.magnitude;
			float ang = Vector3.Angle(edVec, stVec);
			edVec.Normalize();
			stVec.Normalize();
			Vector3 n = Vector3.Cross(edVec, stVec);

			Vector3 point;
			// Radius change per degree of sweep, sampled every 5 degrees. For example, starting 4
			// units from the centre and ending 6 units out at 90 degrees gives 2/90 ≈ 0.022, so
			// the sample at 45 degrees sits 5 units out.
			float step = (stMag - edMag) / ang;
			Grid prev = TELRIRELMainController.Instance.GridSystem.GetGrid(st);
			Grid grid;
			for (int i = 0; i < ang; i += 5) {
				point = center + Quaternion.AngleAxis(i, n) * edVec * (edMag + step * i);
				grid = TELRIRELMainController.Instance.GridSystem.GetGrid(point);
				// Samples that miss the grid, leave the start tile's zone or land on blocked tiles
				// are dropped, and end is appended regardless.
				if (grid != null && prev.zone == grid.zone && grid.IsEmpty) {
					vRoute.Add(point);
				}
			}
			vRoute.Add(end);
		}
	}
}
