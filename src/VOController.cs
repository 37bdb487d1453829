using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A simple vo player that doesn't fade into/out of dialogue - it just plays it. This controller handles highlighting selected text
/// during play - e.g. to indicate which dialogue is currently being said aloud - and removing the highlight when dialogue ends. Because
/// this controller doesn't handle any fading, it always assumes the incoming sound starts at the time it's assigned as current sound.
/// </summary>
public class VOController : MonoBehaviour
{
    /// <summary>
    /// Channels are given on the 0-255 scale and divided into Unity's 0-1 range.
    /// </summary>
    public static Color TEXT_HIGHLIGHT_COLOR = new Color(228.0f / 255, 209.0f / 255, 146.0f / 255);

    [SerializeField] private AudioSource _source;
    private Text _highlightedText;
    private Color _originalTextColor;


    /// <summary>
    /// Specifies the volume of the audio source. This value is applied 1:1. No additional computations are peformed.
    /// </summary>
    public float volume
    {
        get { return _source.volume;  }
        set { _source.volume = value; }
    }

    /// <summary>
    /// Indicates whether the controller is currently playing. This value is false when stopped.
    /// </summary>
    public bool isPlaying
    {
        get { return _source.isPlaying;  }
    }

    /// <summary>
    /// Optional function to invoke when voice playback ends naturally.
    /// </summary>
    public Action onComplete;

    /// <summary>
    /// Begin playing the given audio clip from its start. Stop current playback and stops highlighting text, if any.
    /// </summary>
    /// <param name="clip">Vo audio clip to play.</param>
    /// <param name="highlightedText">Optional text component to highlight for duration of playback.</param>
    public void Play(AudioClip clip, Text highlightedText = null)
    {
        // Stop current playback
        Stop();

        // Bail if given null
        if (!clip)
            return;

        // Start playing the given clip from its start
        _source.clip = clip;
        _source.Play();

        // Highlight text if any
        _highlightedText = highlightedText;
        if (_highlightedText)
        {
            // Saved after Stop restored the previous text, so the stored color is the text's own
            // color, not the highlight.
            _originalTextColor = _highlightedText.color;
            _highlightedText.color = TEXT_HIGHLIGHT_COLOR;
        }

        // Stop text highlight at end of playback
        StartCoroutine("PlayVORoutine");
    }

    /// <summary>
    /// Stop voice playback, if any, and remove highlight from text, if any.
    /// </summary>
    public void Stop()
    {
        // Stop routine and playback, if any
        StopCoroutine("PlayVORoutine");
        _source.Stop();

        // Disable text highlight
        if (_highlightedText)
        {
            _highlightedText.color = _originalTextColor;
            _highlightedText = null;
        }
    }

    /// <summary>
    /// Wait for audio playback to end then disable text highlight.
    /// </summary>
    private IEnumerator PlayVORoutine()
    {
        do
        {
            // The loop yields before the first check, giving the source at least one frame to
            // report isPlaying.
            yield return null;
        }
        while (_source.isPlaying);

        // Stop playback
        Stop();

        // Invoke callback if any
        if (onComplete != null)
            onComplete();
    }
}
