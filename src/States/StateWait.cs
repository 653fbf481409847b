/*
 * Idle state that does nothing per tick. Enter only runs the replaceable enter hook, which is a
 * no-op until assigned, and Condition is kept for the machine's Update.
 */
using System;

namespace States {
	public class StateWait : StateMachine.State {
		private iAI data;

		public StateWait(Action Condition, iAI data) {
			this.Condition = Condition;
			this.data = data;
			enter = delegate { };
		}

		#region State Members
		public Action End { get; private set; }

		public Action Condition { get; private set; }

		public void Behavior() {
		}

		public void Enter() {
			enter();
		}

		public void Leave() {
		}

		public Action enter;
		#endregion
	}
}
