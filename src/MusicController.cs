using UnityEngine;

/// <summary>
/// A simple music player. Handles fade in and cross-fading (fading out current song and fading in new one), which are driven
/// by a state machine.
/// </summary>
public class MusicController : MonoBehaviour
{
    [SerializeField] private AudioSource _source;
    private float _intendedVolume;
    /// <summary>
    /// Fade gain from 0 to 1, applied on top of the user volume. It is kept separate so a volume
    /// change mid-fade does not reset the fade. It starts at 0, so a volume set before any music
    /// plays leaves the source silent until a fade or PlayInstant raises it.
    /// </summary>
    private float _volumeMultiplier;
    private string _currentMusicSrc;
    private AudioClip _currentClip;
    private bool _loop = true;

    /// <summary>
    /// Amount of time it takes for current music to fade out.
    /// </summary>
    public float fadeOutSeconds = 1;

    /// <summary>
    /// Progress of the current fade from 0 to 1. Its meaning depends on fadingIn.
    /// </summary>
    private float fadePercent;
    /// <summary>
    /// Amount of time it takes for new music to fade in. 
    /// </summary>
    public float fadeInSeconds = 1;
    /// <summary>
    /// Fade state: true while fading in, false while fading out, null when idle. Update only
    /// advances a fade when this is non-null.
    /// </summary>
    private bool? fadingIn;


    /// <summary>
    /// Specifies the desired volume of the source. This value should always respect the original volume of the recording,
    /// e.g. if the recording is quiet do not increase this value to make it louder. This controller will adjust
    /// the given value as appropriate. For example, when you instantiate this controller in the editor with a new clip
    /// and the volume is near silent, if you then set this property to a much louder value, this controller will
    /// play silence for a moment while fading in to the desired volume. 
    /// </summary>
    public float volume
    {
        get { return _intendedVolume;  }
        set
        {
            _intendedVolume = value;
            // Example: volume 0.8 halfway through a fade-in (multiplier 0.5) gives the source 0.4.
            RefreshVolume();
        }
    }

    /// <summary>
    /// Indicates whether the controller is currently playing. Note: this returns true if the isn't playing but is 
    /// fading out to stop.
    /// </summary>
    public bool isPlaying
    {
        get { return _source.isPlaying; }
    }


    /// <summary>
    /// Fade out current song - if any - and fade in the specified clip. If the same clip is currently playing, nothing
    /// is changed and the source exits early.
    /// </summary>
    /// <param name="resourcePath">Music clip to play. Must have been previously loaded by the resources manager.</param>
    /// <param name="loop">Indicates whether to loop the clip indefinitely.</param>
    /// <returns>Whether the clip could be played. Could fail if the clip isn't loaded.</returns>
    public bool Play(string resourcePath, bool loop = true)
    {
        // Already playing this song
        if (_currentMusicSrc == resourcePath && _source.isPlaying)
            return true;

        // Attempt to play clip
        AudioClip clip = Resources.Load<AudioClip>(resourcePath);
        if (clip)
        {
            // Indicate what clip to play after current one
            _currentMusicSrc = resourcePath;
            _currentClip = clip;
            // Loop is stored rather than applied, because the source still holds the old clip
            // until BeginFadeIn swaps the new one in.
            _loop = loop;

            // Unless a fade out is already running (which will pick up the new clip when it ends), fade out the current
            // music if it's playing or fade the new one in directly
            if (fadingIn == true || fadingIn == null)
            {
                // The cross-fade is sequential on the one source: the old clip fades to silence,
                // then EndFadeOut starts the new clip from volume 0.
                if (_source.isPlaying)
                    BeginFadeOut();
                else
                    BeginFadeIn();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Immediately start the specified clip.
    /// </summary>
    /// <param name="resourcePath">Music clip to play. Must have been previously loaded by the resources manager.</param>
    /// <param name="loop">Indicates whether to loop the clip indefinitely.</param>
    /// <returns>Whether the clip could be played. Could fail if the clip isn't loaded.</returns>
    public bool PlayInstant(string resourcePath, bool loop = true)
    {
        // Already playing this song
        if (_currentMusicSrc == resourcePath && _source.isPlaying)
        {
            // Snaps to full volume and ends any fade still running on the same track.
            EndFadeIn();
            return true;
        }

        // Attempt to play clip
        AudioClip clip = Resources.Load<AudioClip>(resourcePath);
        if (clip)
        {
            _currentMusicSrc = resourcePath;
            _currentClip = clip;

            _source.clip = clip;
            _source.loop = loop;
            _source.Play();

            // Forces the multiplier to 1 even if a fade was in progress, so the new clip starts at
            // the full user volume.
            EndFadeIn();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stop playing music.
    /// </summary>
    /// <returns>Whether the currently playing track was stopped. Could fail if no track is playing.</returns>
    public bool Stop()
    {
        _currentMusicSrc = null;
        _currentClip = null;

        // Fade out current track
        if (_source.isPlaying && fadingIn != false)
        {
            BeginFadeOut();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Instantly stop playing music without fading out.
    /// </summary>
    /// <returns>Whether the current track was stopped. Could fail if no track is playing.</returns>
    public bool StopInstant()
    {
        _currentMusicSrc = null;
        _currentClip = null;

        // Stop current track
        if (_source.isPlaying)
        {
            // With no pending track, EndFadeOut silences, stops and clears the source at once.
            EndFadeOut();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Re-compute and apply volume for current source.
    /// </summary>
    private void RefreshVolume()
    {
        _source.volume = _intendedVolume * _volumeMultiplier;
    }

    /// <summary>
    /// Start/restart fading music out from its current volume.
    /// </summary>
    private void BeginFadeOut()
    {
        // Compute starting fade state
        fadePercent = fadingIn == true ? 1 - fadePercent : 0;

        // Start fade volume
        _volumeMultiplier = 1 - fadePercent;
        RefreshVolume();

        fadingIn = false;
    }

    /// <summary>
    /// Update fade state and refresh overall volume.
    /// </summary>
    private void UpdateFadeOut()
    {
        // Update fade state
        fadePercent += Time.deltaTime / fadeOutSeconds;

        // Fading complete
        if (fadePercent >= 1)
            EndFadeOut();

        // Fading in-progress
        else
        {
            // Refresh volume multiplier
            _volumeMultiplier = 1 - fadePercent;
            RefreshVolume();
        }
    }

    /// <summary>
    /// Final action after fade out state has ended. Optionally starts fading a new clip in.
    /// </summary>
    private void EndFadeOut()
    {
        // No pending track
        if (_currentMusicSrc == null)
        {
            // End fade state
            fadePercent = 0;

            // End volume state
            _volumeMultiplier = 0;
            RefreshVolume();

            // Stop playback
            _source.Stop();
            _source.clip = null;
            fadingIn = null;
        }

        // Play pending track
        else
            BeginFadeIn();
    }

    /// <summary>
    /// Start fading clip in after starting playback from 0 volume.
    /// </summary>
    private void BeginFadeIn()
    {
        // Start playback
        _source.clip = _currentClip;
        _source.loop = _loop;
        _source.Play();

        // Start fade in
        fadePercent = 0;

        // Start fade volume at 0
        _volumeMultiplier = 0;
        RefreshVolume();

        fadingIn = true;
    }

    /// <summary>
    /// Update fade state and refresh overall volume.
    /// </summary>
    private void UpdateFadeIn()
    {
        // Update fade state
        fadePercent += Time.deltaTime / fadeInSeconds;

        // Fading complete
        if (fadePercent >= 1)
            EndFadeIn();

        // Fading in-progress
        else
        {
            // Refresh volume multiplier
            _volumeMultiplier = fadePercent;
            RefreshVolume();
        }
    }

    /// <summary>
    /// Final action after fade in state has ended.
    /// </summary>
    private void EndFadeIn()
    {
        // End fade state
        fadePercent = 0;

        // End volume state
        _volumeMultiplier = 1;
        RefreshVolume();

        fadingIn = null;
    }


    /// <summary>
    /// Invoked by Unity once per frame.
    /// </summary>
    private void Update()
    {
        if (fadingIn == true)
            UpdateFadeIn();
        else if (fadingIn == false)
            UpdateFadeOut();
    }
}
