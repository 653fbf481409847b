// Stand-in for UnityEngine.Component's shortcut properties (Unity 4): the first component of each kind on the GameObject.
namespace UnityEngine
{
    public partial class Component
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

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }
    }
}
