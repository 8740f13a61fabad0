// Stand-in for the Unity engine's particle systems (UnityEngine.ParticleSystem). No particle is
// drawn: whether the system plays can be read.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }

		public void Stop() { isPlaying = false; }
	}
}
