/*
 * Plays sounds for a firework particle system by scanning its particles after each frame. A
 * particle born within the last frame plays a launch sound. A particle that will die before the
 * next frame plays an explosion and a few delayed crackles. Pitch and volume are drawn at random
 * from the serialized ranges, and every volume is scaled by GlobaleVolumeModifier, which Stop
 * resets to 1.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    [RequireComponent(typeof(ParticleSystem))]
    public class Firework : MonoBehaviour
    {
        private static AudioController AudioController { get { return AudioController.Instance; } }

        /// <summary>
        /// Multiplies every drawn volume: 0.5 turns an explosion volume of 0.6 into 0.3.
        /// </summary>
        public float GlobaleVolumeModifier { get; set; } = 1;

        private ParticleSystem FireworkParticleSystem
        {
            get
            {
                if (fireworkParticleSystem == null)
                {
                    fireworkParticleSystem = gameObject.GetComponent<ParticleSystem>();
                    Assert.IsTrue(fireworkParticleSystem != null, "particleSystem != null");
                }

                return fireworkParticleSystem;
            }
        }

        private ParticleSystem.Particle[] Particles
        {
            get
            {
                // make sure that the array of particles is big enough
                if (particles == null || particles.Length < FireworkParticleSystem.particleCount)
                {
                    // Allocates for maxParticles rather than the live count, so the array is
                    // reused until there are more live particles than it holds.
                    particles = new ParticleSystem.Particle[FireworkParticleSystem.main.maxParticles];
                }

                return particles;
            }
        }

        private ParticleSystem fireworkParticleSystem;
        private ParticleSystem.Particle[] particles;

        [SerializeField]
        private SoundEffectType shootSound;

        [SerializeField]
        private SoundEffectType explosionSound;

        [SerializeField]
        private SoundEffectType crackleSound;

        [SerializeField]
        private float shootPitchMax = 1.25f;

        [SerializeField]
        private float shootPitchMin = 0.75f;

        [SerializeField]
        private float shootVolumeMax = 0.75f;

        [SerializeField]
        private float shootVolumeMin = 0.25f;

        [SerializeField]
        private float explosionPitchMax = 1.25f;

        [SerializeField]
        private float explosionPitchMin = 0.75f;

        [SerializeField]
        private float explosionVolumeMax = 0.75f;

        [SerializeField]
        private float explosionVolumeMin = 0.25f;

        [SerializeField]
        private float cracklePitchMax = 1.25f;

        [SerializeField]
        private float cracklePitchMin = 0.75f;

        [SerializeField]
        private float crackleVolumeMax = 0.75f;

        [SerializeField]
        private float crackleVolumeMin = 0.25f;

        [SerializeField]
        private float crackleDelay = 0.25f;

        /// <summary>
        /// Crackles per explosion. The loop compares an int counter with this float, so 3 gives
        /// three crackles and 2.5 would also give three.
        /// </summary>
        [SerializeField]
        private float crackleMultiplier = 3;

        public void Play()
        {
            FireworkParticleSystem.Play();
            // Emits two particles at once, on top of the system's own emission.
            FireworkParticleSystem.Emit(2);
        }

        public void Stop()
        {
            FireworkParticleSystem.Stop();
            FireworkParticleSystem.Clear();
            GlobaleVolumeModifier = 1;
        }

        private void LateUpdate()
        {
            // GetParticles fills the array and returns the live count; only that many leading
            // entries are valid.
            var length = FireworkParticleSystem.GetParticles(Particles);

            // iterate along all particles
            for (var i = 0; i < length; i++)
            {
                var p = Particles[i];
                // A particle with less lifetime left than this frame lasted dies before the next
                // LateUpdate: 0.01 s left in a 0.016 s frame counts.
                if (p.remainingLifetime < Time.deltaTime)
                {
                    AudioController.PlayRandomAudio(explosionSound, Random.Range(explosionPitchMin, explosionPitchMax), (Random.Range(explosionVolumeMin, explosionVolumeMax) * GlobaleVolumeModifier));

                    for (var j = 0; j < crackleMultiplier; j++)
                    {
                        // Crackles come 0.1 s apart after crackleDelay: with the defaults they
                        // play at 0.25, 0.35 and 0.45 s.
                        AudioController.PlayRandomAudioDelayed(crackleSound, (crackleDelay + (j * 0.1f)), Random.Range(cracklePitchMin, cracklePitchMax), (Random.Range(crackleVolumeMin, crackleVolumeMax) * GlobaleVolumeModifier));
                    }
                }

                // True for a particle no more than about one frame old, which marks its launch.
                if (p.remainingLifetime >= p.startLifetime - Time.deltaTime)
                {
                    AudioController.PlayRandomAudio(shootSound, Random.Range(shootPitchMin, shootPitchMax), (Random.Range(shootVolumeMin, shootVolumeMax) * GlobaleVolumeModifier));
                }
            }
        }
    }
}
