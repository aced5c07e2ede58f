// Stand-in for the engine's ParticleSystem (UnityEngine): it holds its timing values; no particles are simulated.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;

        /// <summary>Nothing is emitted here, so there is nothing to stop.</summary>
        public void Stop() { }
    }
}
