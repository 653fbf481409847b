// Stand-in for UnityEngine.Projector: projects a material onto the scene; nothing is drawn here.

namespace UnityEngine
{
    public class Projector : Behaviour
    {
    }
}
