/*
 * State that pushes the character backwards while its EMO_02 animation plays. Enter starts the
 * recoil, and Behavior drives the backward step each tick. End is called once the animation
 * changes or the step would hit an obstacle.
 */
using System;
using UnityEngine;

namespace States {
	public class StateRecoil : StateMachine.State {
		private CharAI data;

		public StateRecoil(Action Condition, CharAI data, Action End) {
			this.Condition = Condition;
			this.data = data;
			this.End = End;
		}

		#region State Members
		public Action End { get; private set; }

		public Action Condition { get; private set; }

		public void Behavior() {
			data.SetAIDirectionVec(Vector3.zero);
			// The direction is zeroed first, so any exit path leaves the character standing still.
			if (data.m_CharControl.CharAnimation.PlayingAnimationID == AnimationHandler.AnimationID.EMO_02) {
				Vector3 delta = -data.m_CharControl.Face * data.m_CharControl.MoveSpeed * Time.deltaTime;
				if (!TELRIRELMainController.Instance.GridSystem.HaveObstacle(data.m_CharControl.Position, data.m_CharControl.Position + delta))
					data.SetAIDirectionVec(-data.m_CharControl.Face * data.m_CharControl.MoveSpeed * Time.deltaTime);
				else
					End();
			} else
				End();
		}

		public void Enter() {
			data.m_CharControl.DoRecoil(Vector3.zero);
		}

		public void Leave() {

		}
		#endregion
	}
}
