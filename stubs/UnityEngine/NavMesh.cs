// Stand-in for the Unity engine's navigation agent (UnityEngine.NavMeshAgent), which the dance
// scene only declares; there is no navigation mesh.
namespace UnityEngine
{
	public class NavMeshAgent : Behaviour { }
}
