// Stand-in for UnityEngine.MonoBehaviour: base of scripts; lifecycle messages, coroutines and Invoke run by Engine's frame loop.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity's static print method and its useGUILayout property are not declared here.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        internal override void Lifecycle(string message)
        {
            Messages.Call(this, message);
        }

        // Start runs once, before the first Update of an enabled script; a Start returning IEnumerator is a coroutine.
        internal void CallStart()
        {
            m_started = true;
            MethodInfo method = Messages.Find(GetType(), "Start");
            if (method == null)
            {
                return;
            }
            IEnumerator routine = Messages.Invoke(this, method, null) as IEnumerator;
            if (routine != null && isActiveAndEnabled)
            {
                StartCoroutine(routine);
            }
        }

        internal override void StoppedByDeactivation()
        {
            Engine.StopCoroutines(this, null);
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Messages.FindForValue(GetType(), methodName, value);
            IEnumerator routine = method == null ? null : Messages.Invoke(this, method, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine(routine, methodName);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new System.NullReferenceException("routine is null");
            }
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine, methodName);
            Engine.AddCoroutine(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, c => c.m_methodName == methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(this, c => c.m_root == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutines(this, c => c == routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this, null);
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvokes(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.IsInvoking(this, methodName);
        }
    }
}
