// Stand-in for UnityEngine.Coroutine: a running coroutine of a MonoBehaviour, stepped by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal readonly string m_methodName;
        internal bool m_done;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private object m_wait;
        private int m_yieldFrame;
        private float m_resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner;
            m_root = routine;
            m_methodName = methodName;
            m_stack.Push(routine);
        }

        // Runs until the next yield; a yielded IEnumerator runs nested, the others are waited on.
        internal void Step()
        {
            while (!m_done)
            {
                if (m_stack.Count == 0)
                {
                    m_done = true;
                    return;
                }
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, m_owner);
                    m_done = true;
                    return;
                }
                if (m_done)
                {
                    return;
                }
                if (!more)
                {
                    m_stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    m_stack.Push((IEnumerator)yielded);
                    continue;
                }
                m_wait = yielded;
                m_yieldFrame = Time.frameCount;
                WaitForSeconds seconds = yielded as WaitForSeconds;
                m_resumeTime = seconds != null ? Time.time + seconds.m_Seconds : 0f;
                return;
            }
        }

        // Whether the coroutine may go on in this phase of the frame (after Update, or at its end).
        internal bool IsReady(bool endOfFrame)
        {
            if (m_wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (m_wait is Coroutine)
            {
                return ((Coroutine)m_wait).m_done;
            }
            if (m_wait is WWW)
            {
                return ((WWW)m_wait).isDone;
            }
            if (m_wait is AsyncOperation)
            {
                return ((AsyncOperation)m_wait).isDone;
            }
            if (Time.frameCount <= m_yieldFrame)
            {
                return false;
            }
            return !(m_wait is WaitForSeconds) || Time.time >= m_resumeTime;
        }
    }
}
