// Stand-in for UnityEngine.Animator (Mecanim): keeps its speed and the state asked to play; it has no
// controller or clips here, so the state has no length and nothing is animated.

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private AnimatorStateInfo m_current;

        public float speed { get; set; } = 1f;

        public void Play(int stateNameHash)
        {
            m_current = new AnimatorStateInfo(stateNameHash);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return m_current;
        }
    }
}
