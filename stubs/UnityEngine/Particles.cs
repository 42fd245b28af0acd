// Stand-in for Unity's ParticleSystem: no particles; it counts as alive for one second of scaled
// time after Play.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private const float Lifetime = 1f;

        private bool m_Played;
        private float m_PlayTime;

        public void Play()
        {
            m_Played = true;
            m_PlayTime = Time.time;
        }

        public bool IsAlive(bool withChildren = true)
        {
            return m_Played && Time.time < m_PlayTime + Lifetime;
        }
    }
}
