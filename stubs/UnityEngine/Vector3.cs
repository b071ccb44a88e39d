// Stand-in for the Unity engine's Vector3: a plain three-float position.
namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString() => $"({this.x}, {this.y}, {this.z})";
    }
}
