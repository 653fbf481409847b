// Stand-in for UnityEngine.Animation (legacy): keeps its clips and their states; Play and CrossFade mark a
// state playing and Stop ends it. Nothing is animated (no object moves), but a state's time runs with the
// game clock: a clip that plays once ends after its length, and clip events call their script methods.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> m_states = new List<AnimationState>();

        public AnimationClip clip { get; set; }

        public bool playAutomatically { get; set; } = true;

        public WrapMode wrapMode { get; set; } = WrapMode.Default;

        public AnimationCullingType cullingType { get; set; } = AnimationCullingType.AlwaysAnimate;

        public AnimationState this[string name]
        {
            get { return Find(name); }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in m_states)
                {
                    if (state.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_states.ToArray().GetEnumerator();
        }

        private AnimationState Find(string name)
        {
            foreach (AnimationState state in m_states)
            {
                if (state.name == name)
                {
                    return state;
                }
            }
            return null;
        }

        // Adds the clip under the name, replacing a state of that name.
        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState old = Find(newName);
            if (old != null)
            {
                m_states.Remove(old);
            }
            m_states.Add(new AnimationState(this, clip, newName));
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = Find(name);
            return state != null ? state.clip : null;
        }

        public int GetClipCount()
        {
            return m_states.Count;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = Find(name);
            return state != null && state.enabled;
        }

        // Plays the default clip.
        public bool Play()
        {
            return clip != null && Play(clip.name, PlayMode.StopSameLayer);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        // Starts the state at full weight and stops the others on its layer (or all of them).
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = Find(animation);
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState other in m_states)
            {
                if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer))
                {
                    other.Stop();
                }
            }
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        public void CrossFade(string animation)
        {
            Play(animation, PlayMode.StopSameLayer);
        }

        // With nothing animated the fade takes no time: the state plays and the others stop at once.
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            Play(animation, mode);
        }

        // PlayNow plays a fresh copy of the state at once; CompleteOthers queues it after the others end,
        // which with nothing animated never comes, so it is made but not started while others play.
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            AnimationState source = Find(animation);
            if (source == null)
            {
                return null;
            }
            AnimationState copy = new AnimationState(this, source.clip, source.name + " - Queued Clone");
            copy.layer = source.layer;
            copy.speed = source.speed;
            copy.wrapMode = source.wrapMode;
            copy.QueuedClone = true;
            m_states.Add(copy);
            if (queue == QueueMode.PlayNow || !isPlaying)
            {
                copy.enabled = true;
                copy.weight = 1f;
            }
            return copy;
        }

        // Called by the frame loop after Update: calls the script methods named by the clip events that the
        // playing states have passed, with the parameter each method takes (the event itself, or its float,
        // int or string), as Unity does.
        internal void FireEvents()
        {
            List<AnimationEvent> passed = new List<AnimationEvent>();
            foreach (AnimationState state in m_states.ToArray())
            {
                state.Settle();
                state.CollectEvents(passed);
            }
            // Unity deletes a queued clone once it has played.
            m_states.RemoveAll(state => state.Deleted);
            foreach (AnimationEvent evt in passed)
            {
                bool received = false;
                foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
                {
                    received |= CallEvent(script, evt);
                }
                if (!received)
                {
                    Debug.LogError("AnimationEvent '" + evt.functionName + "' on animation '" + name + "' has no receiver! Are you missing a component?");
                }
            }
        }

        private static bool CallEvent(MonoBehaviour script, AnimationEvent evt)
        {
            System.Type type = script.GetType();
            object[] values = { evt, evt.floatParameter, evt.intParameter, evt.stringParameter };
            System.Reflection.MethodInfo noArgs = null;
            foreach (object value in values)
            {
                System.Reflection.MethodInfo method = Messages.FindForValue(type, evt.functionName, value);
                if (method != null && method.GetParameters().Length == 1)
                {
                    Messages.Invoke(script, method, value);
                    return true;
                }
                noArgs = noArgs ?? method;
            }
            if (noArgs != null)
            {
                Messages.Invoke(script, noArgs, null);
                return true;
            }
            return false;
        }

        public void Stop()
        {
            foreach (AnimationState state in m_states)
            {
                state.Stop();
            }
        }

        public void Stop(string name)
        {
            AnimationState state = Find(name);
            if (state != null)
            {
                state.Stop();
            }
        }
    }
}
