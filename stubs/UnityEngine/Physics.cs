// Stand-in for UnityEngine.Physics: there is no physics world here, so every cast hits nothing.

namespace UnityEngine
{
    public static class Physics
    {
        public static int solverIterationCount { get; set; } = 6;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return new RaycastHit[0];
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return new RaycastHit[0];
        }
    }
}
