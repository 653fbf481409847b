/*
 * Runs one active state out of a keyed table. Add registers states, InitState picks and enters the
 * first one, and Update then calls the current state's Condition and Behavior on each tick.
 * ChangeState and Reset swap states by calling Leave on the old state before Enter on the new one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class StateMachine  {
	public string Action = string.Empty;
	private State _state;
	private State state;
	private Dictionary<string, State> states = new Dictionary<string, State>();
	private string _initStateKey = string.Empty;
	
	public interface State {
		Action Condition { get; }

		Action End { get; }

		void Behavior();

		void Enter();

		void Leave();
	}

	public void Update() {
		state.Condition();
		state.Behavior();
	}

	public void InitState(string key){
		// Only the first call takes effect, and _state keeps that starting state for Reset.
		// InitState must run before Update, ChangeState or Reset.
		if(_state != null)
			return;

		_initStateKey = key;
		_state = states[key];
		state = _state;
		state.Enter();
	}

	public void ChangeState(string key) {
		// An unknown key falls back to the starting state's key.
		if (!states.ContainsKey(key))
			key = _initStateKey;

		// Asking for the current state again is ignored, so Leave and Enter are not rerun.
		if (state == states[key])
			return;

		Action = key;

		state.Leave();
		state = states[key];
		state.Enter();
	}

	public State Get(string key) {
		return states[key];
	}

	public bool Contains(string key) {
		return states.ContainsKey(key);
	}

	public void Add(string key, State value) {
		states.Add(key, value);
	}

	public void Remove(string key) {
		states.Remove(key);
	}

	public void Reset() {
		state.Leave();
		state = _state;
		state.Enter();
	}

	public State GetCurrentState() {
		return state;
	}

	private void OnDestroy() {
		MRelease.ClearAllObjectPoint(this);
	}
}
