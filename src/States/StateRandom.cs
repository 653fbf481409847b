/*
 * Seek state that wanders toward its target along a randomly bent line instead of a straight one.
 * InsertPoint builds the zig-zag in the reusable Points buffer. SetPathToTarget then keeps the
 * points that get closer to the target, snaps them to tile positions, and uses A* wherever a leg
 * is blocked.
 */
using UnityEngine;
using System;

namespace States {
	public class StateRandom : StateSeekStatic {
		const float minRadius = 3f;
		const float maxRadius = 5f;
		const float minAngle = -45f;
		const float maxAngle = 45f;

		private BetterList<Vector3> Points = new BetterList<Vector3>(64);

		public StateRandom(Action Condition, CharAI data, StateSeekStatic._delegate GetTargetPosition, BetterList<Vector3> vRoute, BetterList<Vector3> tempLong)
			: base(Condition, data, GetTargetPosition, vRoute, tempLong) {
		}

		void InsertPoint(BetterList<Vector3> points, Vector3 start, Vector3 end) {
			points.Clear();
			Vector3 v = start;
			points.Add(v);

			// Each step turns at most 45 degrees off the line to the end and is never longer than
			// the remaining horizontal distance, so every step shortens that distance. Once the
			// distance drops under the freshly rolled radius, the point jumps to end.
			while (true) {
				var tmp = end - v;
				tmp.y = 0;
				float radius = UnityEngine.Random.Range(minRadius, maxRadius);
				if (tmp.magnitude < radius) {
					v = end;
					points.Add(v);
					break;
				}
				v = v + Quaternion.AngleAxis(UnityEngine.Random.Range(minAngle, maxAngle), Vector3.up) * (tmp.normalized) * radius;
				points.Add(v);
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
				return;
			} 

			// neu chua tim ra duong toi cua
			if (stGrid.zone != edGrid.zone) {
				return;
			}
            Vector3 st = data.m_CharControl.Position;
            Vector3 ed = target;
			InsertPoint(Points, st, ed);
			vRoute.Add(Points[0]);
			for (int i = 1; i < Points.size; i++) {
				// A point farther from the end than the last accepted waypoint is skipped, so the
				// route never backs away from the target.
				if (Vector3.Distance(vRoute[vRoute.size - 1], ed) < Vector3.Distance(Points[i], ed))
					continue;
				edGrid = TELRIRELMainController.Instance.GridSystem.GetGrid(Points[i]);
				if (edGrid == null)
					continue;
				if (!edGrid.IsEmpty)
					continue;
				// Snaps to the tile's path position but keeps the generated point's height.
				Vector3 tmp = edGrid.PathFindPos;
				tmp.y = Points[i].y;
				if (!TELRIRELMainController.Instance.GridSystem.HaveObstacle(vRoute[vRoute.size - 1], tmp)) {
					vRoute.Add(tmp);
				} else {
					PathfindRoute(vRoute[vRoute.size - 1], true);
				}
			}
		}
	}
}
