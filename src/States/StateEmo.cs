/*
 * State that triggers the character's emote through DoEmo on every tick. Enter and Leave do
 * nothing, and Condition is only stored for the machine's Update.
 */
using System;

namespace States {
	public class StateEmo : StateMachine.State {
		private CharAI data;

		public StateEmo(Action Condition, CharAI data) {
			this.Condition = Condition;
			this.data = data;
		}

		#region State Members
		public Action End { get; private set; }

		public Action Condition { get; private set; }

		public void Behavior() {
			data.m_CharControl.DoEmo();
		}

		public void Enter() {
		}

		public void Leave() {
		}
		#endregion
	}
}
