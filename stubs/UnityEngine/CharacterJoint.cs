// Stand-in for UnityEngine.CharacterJoint: a ragdoll joint's settings, kept; nothing is simulated.

namespace UnityEngine
{
    public class CharacterJoint : Component
    {
        public Rigidbody connectedBody { get; set; }

        public Vector3 anchor { get; set; }

        public Vector3 axis { get; set; } = Vector3.right;

        public Vector3 swingAxis { get; set; } = Vector3.up;

        public SoftJointLimit lowTwistLimit { get; set; }

        public SoftJointLimit highTwistLimit { get; set; }

        public SoftJointLimit swing1Limit { get; set; }

        public SoftJointLimit swing2Limit { get; set; }
    }
}
