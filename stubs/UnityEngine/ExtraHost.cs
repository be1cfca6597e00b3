// Stand-in for part of the Unity engine: the colliders the host's track scene puts on the road and the terrain
// (they only identify what a wheel touches; nothing is simulated).
namespace UnityEngine
{
    public partial class MeshCollider : Collider { }
    public partial class TerrainCollider : Collider { }
}
