/*
 * Checks the state machine's call order by giving it states that each write their hook calls into
 * one shared list, then comparing that list with the expected sequence.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class StateMachineTests
{
    private class Recorder : StateMachine.State
    {
        private readonly string m_name;
        private readonly List<string> m_log;

        public Recorder(string name, List<string> log)
        {
            m_name = name;
            m_log = log;
        }

        public Action Condition { get { return () => m_log.Add(m_name + ".Condition"); } }
        public Action End { get { return null; } }
        public void Behavior() { m_log.Add(m_name + ".Behavior"); }
        public void Enter() { m_log.Add(m_name + ".Enter"); }
        public void Leave() { m_log.Add(m_name + ".Leave"); }
    }

    [Fact]
    public void Changing_state_leaves_the_old_one_enters_the_new_one_and_falls_back_to_the_first_state()
    {
        List<string> log = new List<string>();
        StateMachine machine = new StateMachine();
        machine.Add("idle", new Recorder("idle", log));
        machine.Add("attack", new Recorder("attack", log));
        machine.InitState("idle");

        machine.ChangeState("attack");
        // A second change to the state already current adds nothing to the log, so the expected
        // sequence has no second attack.Leave or attack.Enter.
        machine.ChangeState("attack");
        // Update runs the current state's Condition action before its Behavior, as the log order
        // shows.
        machine.Update();
        // A name never added leaves attack and re-enters idle, the first state added, which the
        // last assertion confirms.
        machine.ChangeState("unknown");

        Assert.Equal(new[] { "idle.Enter", "idle.Leave", "attack.Enter",
            "attack.Condition", "attack.Behavior", "attack.Leave", "idle.Enter" }, log);
        Assert.Same(machine.Get("idle"), machine.GetCurrentState());
    }
}
