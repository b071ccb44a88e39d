// Stand-in for the Unity engine's Transform: the server renders nothing, so a transform only holds a position.
namespace UnityEngine
{
    public class Transform
    {
        public Vector3 position;
    }
}
