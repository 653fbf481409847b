/*
 * Seek state whose target moves. It replans when the route runs out or when the target has drifted
 * farther than one grid size since the last plan.
 */
using UnityEngine;
using System;

namespace States {
	public class StateSeekDynamic : StateSeekStatic {
		private Vector3 m_LastTargetPos;

		public StateSeekDynamic(Action Condition, CharAI data, StateSeekStatic._delegate GetTargetPosition, BetterList<Vector3> vRoute, BetterList<Vector3> tempLong)
			: base(Condition, data, GetTargetPosition, vRoute, tempLong) {
		}

		protected override bool NeedSetPath() {
			// Compares squared lengths so no square root is needed. m_LastTargetPos is updated
			// only when a replan happens.
			if ((data.Target.TargetPosition(data.m_CharControl) - m_LastTargetPos).sqrMagnitude > TELRIRELMainController.Instance.GridSystem.GridSize.sqrMagnitude || vRouteSizeZero()) {
				m_LastTargetPos = data.Target.TargetPosition(data.m_CharControl);
				return true;
			}
			return false;
		}
	}
}
