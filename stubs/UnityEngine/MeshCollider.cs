// Stand-in for the Unity engine's mesh collider (UnityEngine.MeshCollider): ray casts meet the
// bounds of its mesh, placed by its transform.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override Bounds WorldBounds
		{
			get
			{
				if (sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				return new Bounds(transform.TransformPoint(sharedMesh.bounds.center), BoxCollider.Abs(Vector3.Scale(sharedMesh.bounds.size, transform.lossyScale)));
			}
		}
	}
}
