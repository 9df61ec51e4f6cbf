using System;
using System.Collections;
using System.Linq;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Plays the sound effects and the music of the current screen, as far as the user's settings
    /// allow them.
    /// </summary>
    public class AudioController : MonoBehaviour
    {
        /// <summary>
        /// The clips of one sound effect; an index or a random pick chooses among them.
        /// </summary>
        [Serializable]
        public class SoundEffect
        {
            public SoundEffectType type;
            public AudioClip[] clips;
        }

        #region Constants
        private const int SourceCount = 8;
        private const float MusicFadeDuration = 0.5f;
        #endregion

        #region Serialized Variables
        #pragma warning disable 0649
        [SerializeField]
        private SoundEffect[] soundEffects;
        [SerializeField]
        private AudioClip menuMusic;
        [SerializeField]
        private AudioClip gameMusic;
        [SerializeField]
        private AudioSource musicSource;
        [SerializeField]
        private float musicVolume = 1f;
        #pragma warning restore 0649
        #endregion

        #region Private Variables
        private static AudioController instance;

        private AudioSource[] sources;
        private int nextSource;
        private CommandQueue musicFade;
        #endregion

        #region Properties
        /// <summary>
        /// Lazily creates the controller from the "AudioController" resource prefab on first use and
        /// keeps it across scene loads.
        /// </summary>
        public static AudioController Instance
        {
            get
            {
                if (instance == null)
                {
                    var prefab = Resources.Load("AudioController") as GameObject;
                    instance = Instantiate(prefab).GetComponent<AudioController>();
                    DontDestroyOnLoad(instance);
                    instance.gameObject.name = "AudioController";
                }
                return instance;
            }
        }

        private static UserSettings Settings
        {
            get { return DataFramework.Instance.UserData.Settings; }
        }

        /// <summary>
        /// Kept in the user's settings; turning it off stops the music at once.
        /// </summary>
        public bool MusicEnabled
        {
            get { return Settings.MusicEnabled; }
            set
            {
                Settings.MusicEnabled = value;
                if (value)
                {
                    PlayMusic(DataFramework.Instance.ScreenObserver.Current == Screens.GameBoard ? MusicType.Game : MusicType.Menu);
                }
                else
                {
                    // Without its clip the music starts again when it is turned back on.
                    musicSource.Stop();
                    musicSource.clip = null;
                }
            }
        }

        /// <summary>
        /// Kept in the user's settings.
        /// </summary>
        public bool SoundEnabled
        {
            get { return Settings.SoundEnabled; }
            set { Settings.SoundEnabled = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Touching Instance creates the controller, which then plays the menu music.
        /// </summary>
        public void Spawn()
        {
        }

        /// <summary>
        /// Plays the clip of the given index of the sound effect, after the delay in seconds.
        /// </summary>
        public void PlayAudio(SoundEffectType type, float pitch = 1f, int index = 0, float volume = 1f, float delay = 0f)
        {
            if (!SoundEnabled)
            {
                return;
            }

            var effect = soundEffects.FirstOrDefault(e => e.type == type);
            if (effect == null || effect.clips.Length == 0)
            {
                return;
            }

            var clip = effect.clips[Mathf.Clamp(index, 0, effect.clips.Length - 1)];
            if (delay > 0f)
            {
                StartCoroutine(PlayDelayed(clip, pitch, volume, delay));
            }
            else
            {
                Play(clip, pitch, volume);
            }
        }

        public void PlayAudioDelayed(SoundEffectType type, float delay)
        {
            PlayAudio(type, 1f, 0, 1f, delay);
        }

        /// <summary>
        /// Plays one of the sound effect's clips, picked at random.
        /// </summary>
        public void PlayRandomAudio(SoundEffectType type, float pitch, float volume)
        {
            PlayAudio(type, pitch, RandomIndex(type), volume);
        }

        public void PlayRandomAudioDelayed(SoundEffectType type, float delay, float pitch, float volume)
        {
            PlayAudio(type, pitch, RandomIndex(type), volume, delay);
        }

        public void PlayButtonSound(SoundEffectType type)
        {
            PlayAudio(type);
        }

        /// <summary>
        /// Fades the music out, e.g. while an ad plays.
        /// </summary>
        public void FadeOutMusic()
        {
            FadeMusic(0f);
        }

        public void FadeInMusic()
        {
            FadeMusic(musicVolume);
        }
        #endregion

        #region Private Methods
        private int RandomIndex(SoundEffectType type)
        {
            var effect = soundEffects.FirstOrDefault(e => e.type == type);
            return effect == null ? 0 : UnityEngine.Random.Range(0, effect.clips.Length);
        }

        /// <summary>
        /// The sources are used in turn, so a new sound cuts off the oldest one.
        /// </summary>
        private void Play(AudioClip clip, float pitch, float volume)
        {
            var source = sources[nextSource];
            nextSource = (nextSource + 1) % sources.Length;

            source.clip = clip;
            source.pitch = pitch;
            source.volume = volume;
            source.Play();
        }

        private IEnumerator PlayDelayed(AudioClip clip, float pitch, float volume, float delay)
        {
            yield return new WaitForSeconds(delay);
            Play(clip, pitch, volume);
        }

        private void PlayMusic(MusicType type)
        {
            var clip = type == MusicType.Game ? gameMusic : menuMusic;
            if (!MusicEnabled || musicSource.clip == clip)
            {
                return;
            }

            musicSource.clip = clip;
            musicSource.loop = true;
            musicSource.volume = musicVolume;
            musicSource.Play();
        }

        private void FadeMusic(float volume)
        {
            var volumeRef = new Ref<float>(() => musicSource.volume, value => musicSource.volume = value);
            musicFade = new CommandQueue();
            musicFade.Enqueue(Commands.ChangeTo(volumeRef, volume, MusicFadeDuration));
        }

        private void OnScreenChanged(object sender, ScreenChangedEventArgs e)
        {
            PlayMusic(e.Screen == Screens.GameBoard ? MusicType.Game : MusicType.Menu);
        }
        #endregion

        #region MonoBehaviour Methods
        private void Awake()
        {
            Assert.IsTrue(musicSource != null, "musicSource != null");

            sources = new AudioSource[SourceCount];
            for (int i = 0; i < SourceCount; i++)
            {
                sources[i] = gameObject.AddComponent<AudioSource>();
                sources[i].playOnAwake = false;
            }
        }

        private void Start()
        {
            DataFramework.Instance.ScreenObserver.CurrentScreenChanged += OnScreenChanged;
            PlayMusic(MusicType.Menu);
        }

        private void Update()
        {
            // The fade runs on unscaled time, so it also ends while the game is paused for an ad.
            if (musicFade != null && musicFade.Update(Time.unscaledDeltaTime))
            {
                musicFade = null;
            }
        }

        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                DataFramework.Instance.ScreenObserver.CurrentScreenChanged -= OnScreenChanged;
            }
        }
        #endregion
    }
}
