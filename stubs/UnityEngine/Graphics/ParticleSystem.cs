// Stand-in for UnityEngine.ParticleSystem: play state and module settings kept; no particle is simulated.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        float _startSpeed = 5f, _rateMax = 10f;
        int _maxParticles = 1000;

        public struct Particle
        {
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
        }

        /// <summary>A value of a module: here a constant.</summary>
        public struct MinMaxCurve
        {
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) : this() { constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>Writes through to its system, as Unity's modules do.</summary>
        public struct MainModule
        {
            readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public MinMaxCurve startSpeed { get { return _system._startSpeed; } set { _system._startSpeed = value.constantMax; } }
            public int maxParticles { get { return _system._maxParticles; } set { _system._maxParticles = value; } }
        }

        /// <summary>Writes through to its system, as Unity's modules do.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public MinMaxCurve rateOverTime { get { return _system._rateMax; } set { _system._rateMax = value.constantMax; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public bool isPlaying { get; private set; }
        /// <summary>No particle lives here.</summary>
        public int particleCount { get { return 0; } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
        public void Emit(int count) { }
        public int GetParticles(Particle[] particles) { return particleCount; }
    }
}
