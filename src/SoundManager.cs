using System.Collections;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Audio system responsible for music, vo, and sfx. This class sits between Unity's <see cref="AudioSource"/> component and the
/// actual game world. Most of the game should sit on top of this controller and only use what's exposed by the class. There are
/// some key concepts by which this class is designed.
/// 
/// Volume: all volume values are set specifically by the user and shouldn't be altered. This allows a user to, for example, play
/// some music then set the volume really low to tone it down, and then swap it out for a new track and the overall volume won't
/// change.
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Resource path prefix for all music clips. This drives the <see cref="PlayMusic"/> function. All music clips must live directly under
    /// this directory and be loaded separately by a loader script.
    /// </summary>
    public const string MUSIC_SRC_PREFIX = "audio/music/";

    /// <summary>
    /// Resource path prefix for all vo clips. This drives the <see cref="PlayVO"/> function. All vo clips must live directly under
    /// this directory and be loaded separately by a loader script.
    /// </summary>
    public const string VOICE_SRC_PREFIX = "audio/vo/";

    /// <summary>
    /// Resource path prefix for all sfx clips. This drives the <see cref="PlaySFX"/> function. All sfx clips must live directly under
    /// this directory and be loaded separately by a loader script.
    /// </summary>
    public const string SFX_SRC_PREFIX = "audio/sfx/";

    /// <summary>
    /// Controller for all inbound streams of music.
    /// </summary>
    [SerializeField] private MusicController music;

    /// <summary>
    /// Controller for inbound vo streams.
    /// </summary>
    [SerializeField] private VOController voice;

    /// <summary>
    /// Parent holding all inbound sfx.
    /// </summary>
    [SerializeField] private Transform sfxHolder;

    /// <summary>
    /// The one and only instance of SoundManager.
    /// </summary>
    public static SoundManager Instance { get; private set; }

    private string currentMusicSrc;
    private float sfxVolume = 1;


    /// <summary>
    /// Indicates whether voice is currently playing.
    /// </summary>
    public bool isVoicePlaying
    {
        get { return voice.isPlaying;  }
    }

    /// <summary>
    /// Optional function to invoke when the current voice has finished playing.
    /// </summary>
    public System.Action onVoiceComplete
    {
        // Forwards to VOController, which never clears this after calling it. The same callback
        // therefore fires for every later line that ends naturally, until it is replaced.
        get { return voice.onComplete;  }
        set { voice.onComplete = value; }
    }

    /// <summary>
    /// Amount of audio for the music volume.
    /// </summary>
    public float MusicVolume
    {
        get { return music.volume; }
        // Sets the user volume. MusicController multiplies it by its fade gain, so changes apply
        // at once, even mid-fade.
        set { music.volume = value; }
    }

    /// <summary>
    /// Amount of audio for the voice volume.
    /// </summary>
    public float VoiceVolume
    {
        get { return voice.volume; }
        set { voice.volume = value; }
    }

    /// <summary>
    /// Amount of audio for the sfx volume.
    /// </summary>
    public float SfxVolume
    {
        get { return sfxVolume; }
        // Read only when an sfx starts. Sources already playing keep the volume they began with.
        set { sfxVolume = value; }
    }


    /// <summary>
    /// Invoked by Unity.
    /// </summary>
    private void Awake()
    {
        // Init singleton
        Instance = this;
    }


    #region Music

    /// <summary>
    /// Play the specified track as the current music. If another track is currently playing, that one is faded out.
    /// If the specified track is already playing, nothing is changed.
    /// </summary>
    /// <param name="resourcePath">Path to music, beginning after <see cref="MUSIC_SRC_PREFIX"/> and ending with relative audio file name and extension. 
    /// Music asset must have alread been indicated for preload.</param>
    /// <param name="loop">Optional parameter to indicate whether to loop the track indefinitely.</param>
    /// <returns>Whether music clip could play. Could fail if the clip isn't loaded.</returns>
    public bool PlayMusic(string resourcePath, bool loop = true)
    {
        // The prefix is prepended here, e.g. "menu" loads "audio/music/menu". A failed load leaves
        // the current music untouched.
        if (music.Play(MUSIC_SRC_PREFIX + resourcePath, loop))
            return true;

        Debug.LogWarning(string.Format("Failed to play music: {0}", resourcePath));
        return false;
    }

    /// <summary>
    /// Immediately play the specified track as the current music without fading out current music.
    /// </summary>
    /// <param name="resourcePath">Path to music, beginning after <see cref="MUSIC_SRC_PREFIX"/> and ending with relative audio file name and extension. 
    /// Music asset must have alread been indicated for preload.</param>
    /// <param name="loop">Optional parameter to indicate whether to loop the track indefinitely.</param>
    /// <returns>Whether music clip could play. Could fail if the clip isn't loaded.</returns>
    public bool PlayMusicInstant(string resourcePath, bool loop = true)
    {
        if (music.PlayInstant(MUSIC_SRC_PREFIX + resourcePath, loop))
            return true;

        Debug.LogWarning(string.Format("Failed to play music: {0}", resourcePath));
        return false;
    }

    /// <summary>
    /// Stop music playback.
    /// </summary>
    public void StopMusic()
    {
        // Fades out rather than cutting. The result of Stop is ignored.
        music.Stop();
    }

    #endregion

    #region Voice

    /// <summary>
    /// Play the specified track as the current voice line, stopping any line currently playing.
    /// Can highlight text during playback.
    /// </summary>
    /// <param name="resourcePath">Path to voice audio file, beginning after <see cref="VOICE_SRC_PREFIX"/> and ending with
    /// file name and extension. Asset must have alread been indicated for preload.</param>
    /// <param name="highlightedText">Optional text to highlight color during playback. Restored to original color after sound ends.</param>
    /// <returns>Whether voice could play.</returns>
    public bool PlayVO(string resourcePath, Text highlightedText = null)
    {
        // Loaded synchronously on each call. A missing clip leaves any current line playing.
        AudioClip clip = Resources.Load<AudioClip>(VOICE_SRC_PREFIX + resourcePath);
        if (clip)
        {
            // VOController.Play stops the current line first, so only one voice line plays at a
            // time.
            voice.Play(clip, highlightedText);
            return true;
        }

        Debug.LogWarning(string.Format("Failed to play VO: {0}", resourcePath));
        return false;
    }

    /// <summary>
    /// Stop voice playback.
    /// </summary>
    public void StopVO()
    {
        // Stopping cancels the wait routine, so onVoiceComplete is not called for a stopped line.
        voice.Stop();
    }

    #endregion

    #region SFX

    /// <summary>
    /// Play the specified sfx. Unlike music, these are not remapped. Each does its own work and overlapping IDs are allowed.
    /// </summary>
    /// <param name="resourcePath">Path to sfx, beginning after <see cref="SFX_SRC_PREFIX"/> and ending with relative audio file name and extension.
    /// Sfx asset must have alread been indicated for preload.</param>
    /// <returns>Whether sfx clip could play. Could fail if the clip isn't loaded.</returns>
    public bool PlaySFX(string resourcePath)
    {
        AudioClip clip = Resources.Load<AudioClip>(SFX_SRC_PREFIX + resourcePath);
        if (clip)
        {
            // Init
            GameObject playerObj = new GameObject(clip.name);
            AudioSource source = playerObj.AddComponent<AudioSource>();
            // Grouped under sfxHolder. Passing false keeps the default local placement.
            playerObj.transform.SetParent(sfxHolder, false);

            // Play clip and delete source when finished
            source.volume = SfxVolume;
            source.clip = clip;
            source.Play();
            // The routine runs on this manager and destroys each source once its clip ends.
            StartCoroutine(SfxRoutine(source));
            return true;
        }

        Debug.LogWarning(string.Format("Failed to play SFX: {0}", resourcePath));
        return false;
    }

    /// <summary>
    /// Waits for the given AudioSource to finish playing, then destroys it.
    /// </summary>
    /// <param name="source">The source to delete.</param>
    private IEnumerator SfxRoutine(AudioSource source)
    {
        do
        {
            // The first check waits one frame after Play. A source whose clip ends or stops is
            // destroyed on the next frame it reads as not playing.
            yield return null;
        }
        while (source.isPlaying);

        // Kill source
        Destroy(source.gameObject);
    }

    #endregion
}
