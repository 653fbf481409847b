// Stand-in for UnityEngine.SoftJointLimit: a joint's angle limit with its spring, damper and bounciness.

namespace UnityEngine
{
    public struct SoftJointLimit
    {
        public float limit;
        public float spring;
        public float damper;
        public float bounciness;
    }
}
