// Stand-in for UnityEngine.AnimatorStateInfo: the Animator's current state; with no clips it has no length.

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly int m_nameHash;

        internal AnimatorStateInfo(int nameHash)
        {
            m_nameHash = nameHash;
        }

        public int nameHash
        {
            get { return m_nameHash; }
        }

        public float length
        {
            get { return 0f; }
        }
    }
}
