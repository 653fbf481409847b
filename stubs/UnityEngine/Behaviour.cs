// Stand-in for UnityEngine.Behaviour: a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_onEnableCalled;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                if (m_gameObject == null || m_gameObject.m_isAsset || !m_awoken || m_destroyed || !m_gameObject.activeInHierarchy)
                {
                    return;
                }
                if (value)
                {
                    CallEnable();
                }
                else
                {
                    CallDisable();
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy && m_awoken; }
        }

        // The object became active in the hierarchy (or this joined an active object): Awake once, then OnEnable.
        // While a scene is being built they wait until it is complete, as a loaded scene's objects do.
        internal void OnBecameActive()
        {
            if (Engine.LoadingScene)
            {
                return;
            }
            if (!m_awoken)
            {
                m_awoken = true;
                Lifecycle("Awake");
                if (m_destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (m_enabled)
            {
                CallEnable();
            }
        }

        internal void OnBecameInactive()
        {
            CallDisable();
            StoppedByDeactivation();
        }

        // The component is being destroyed: OnDisable if enabled, OnDestroy if it was awoken.
        internal void OnRemoved()
        {
            CallDisable();
            StoppedByDeactivation();
            if (m_awoken)
            {
                m_awoken = false;
                Lifecycle("OnDestroy");
            }
            Engine.UnregisterBehaviour(this);
        }

        private void CallEnable()
        {
            if (!m_onEnableCalled)
            {
                m_onEnableCalled = true;
                Lifecycle("OnEnable");
            }
        }

        private void CallDisable()
        {
            if (m_onEnableCalled)
            {
                m_onEnableCalled = false;
                Lifecycle("OnDisable");
            }
        }

        // Scripts receive the lifecycle messages; the engine's own behaviours have none.
        internal virtual void Lifecycle(string message)
        {
        }

        internal virtual void StoppedByDeactivation()
        {
        }
    }
}
