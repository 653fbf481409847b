/*
 * State that keeps the character facing its target. Each tick it passes Focus the offset from the
 * character to the position returned by the delegate.
 */
using System;
using UnityEngine;

namespace States {
	public class StateFocus : StateMachine.State {
		public delegate Vector3 _delegate();
		private CharAI data;
		public _delegate GetTargetPosition;

		public StateFocus(Action Condition, CharAI data, _delegate GetTargetPosition) {
			this.Condition = Condition;
			this.data = data;
			this.GetTargetPosition = GetTargetPosition;
			
		}

		#region State Members
		public Action End { get; private set; }

		public Action Condition { get; private set; }

		public void Behavior() {
			// GetTargetPosition is only called when a target is set. Without a target, Focus
			// receives a zero vector.
			if (data.Target != null)
				data.Focus((GetTargetPosition() - data.m_CharControl.Position));
			else
				data.Focus(Vector3.zero);
		}

		public void Enter() {
		}

		public void Leave() {
		}
		#endregion
	}
}
