// Stand-in for UnityEngine.GameObject's shortcut properties (Unity 4): the first component of each kind on this GameObject.
namespace UnityEngine
{
    public partial class GameObject
    {
        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public NetworkView networkView
        {
            get { return GetComponent<NetworkView>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }
    }
}
