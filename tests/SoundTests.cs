/*
 * Tests SoundManager and its music and voice controllers on the objects they create under the
 * manager: a Music source, voice playback that highlights a Text, and an SFX folder of short-lived
 * children. Time is advanced with Engine.Run, so each check reads the state at a known point in a
 * fade or clip.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SoundTests
{
	/// <summary>
	/// Finds a child of the SoundManager object by name; it throws if that child has no such
	/// object.
	/// </summary>
	static AudioSource Source(string name)
	{
		return SoundManager.Instance.transform.Find(name).GetComponent<AudioSource>();
	}

	[Fact]
	public void MusicCrossFadesVoiceHighlightsAndSfxCleanUp()
	{
		GameRun.Start();
		// Gives the menu music time to finish its fade in.
		GameRun.Do("wait 3");
		AudioSource music = Source("Music");
		Assert.Equal("MenuMusic", music.clip.name);
		Assert.Equal(1f, music.volume);

		SoundManager.Instance.MusicVolume = 0.5f;
		Assert.True(SoundManager.Instance.PlayMusic("ComedyMusic"));
		// Halfway into a fade out that starts from 0.5, the menu track should sit near 0.25,
		// before the clip is swapped.
		Engine.Run(0.5f);
		Assert.Equal("MenuMusic", music.clip.name);
		Assert.InRange(music.volume, 0.2f, 0.3f);
		Engine.Run(1);
		Assert.Equal("ComedyMusic", music.clip.name);
		Engine.Run(1);
		// After the new track fades back in, the volume returns to the level that was set, not to
		// 1.
		Assert.Equal(0.5f, music.volume);

		// An instant play swaps the clip with no fade, at the current music volume.
		Assert.True(SoundManager.Instance.PlayMusicInstant("winComedy", false));
		Assert.Equal("winComedy", music.clip.name);
		Assert.Equal(0.5f, music.volume);
		SoundManager.Instance.StopMusic();
		Engine.Run(1.1f);
		Assert.False(music.isPlaying);

		Text line = new GameObject("line").AddComponent<Text>();
		Color own = line.color;
		int completed = 0;
		SoundManager.Instance.onVoiceComplete = () => completed++;
		Assert.True(SoundManager.Instance.PlayVO("Intro_T0", line));
		// The line turns the highlight colour while the voice plays. It gets its own colour back
		// and the callback runs once after the clip ends.
		Assert.Equal(VOController.TEXT_HIGHLIGHT_COLOR, line.color);
		Engine.Run(1);
		Assert.Equal(own, line.color);
		Assert.Equal(1, completed);

		Transform sfx = SoundManager.Instance.transform.Find("SFX");
		Assert.True(SoundManager.Instance.PlaySFX("click"));
		// Each sound effect gets its own child under SFX, which is removed when the clip ends.
		Assert.Equal(1, sfx.childCount);
		Engine.Run(1);
		Assert.Equal(0, sfx.childCount);
		Assert.False(SoundManager.Instance.PlaySFX("nothing"));
		Assert.Contains("[warning] Failed to play SFX: nothing", Debug.history);
	}

	[Fact]
	public void AnimationEventsPlayParticlesAtAPathAndSoundThroughSoundManager()
	{
		GameRun.Start();
		GameObject card = new GameObject("Card");
		AnimationEvents events = new GameObject("Actor").AddComponent<AnimationEvents>();
		events.transform.SetParent(card.transform);
		ParticleSystem own = events.gameObject.AddComponent<ParticleSystem>();
		GameObject sparks = new GameObject("Sparks");
		sparks.transform.SetParent(card.transform);
		ParticleSystem particles = sparks.AddComponent<ParticleSystem>();

		// The path is resolved relative to the actor, so "../Sparks" reaches the sibling under
		// Card and leaves the actor's own system idle.
		events.PlayParticles("../Sparks");
		Assert.True(particles.isPlaying);
		Assert.False(own.isPlaying);
		// With no path the actor's own particle system plays.
		events.PlayParticles();
		Assert.True(own.isPlaying);

		events.PlayVO("Description_Frog");
		Assert.True(SoundManager.Instance.isVoicePlaying);
		events.PlaySFX("slideIn");
		Assert.Equal("slideIn", SoundManager.Instance.transform.Find("SFX").GetChild(0).name);
	}

	[Fact]
	public void MusicFadeStatesHandOverAndStopInstantCutsAtOnce()
	{
		GameRun.Start();
		MusicController music = Source("Music").GetComponent<MusicController>();
		AudioSource source = Source("Music");
		Engine.Run(3);
		// Outside a fade the controller volume goes straight to the source.
		music.volume = 0.8f;
		Assert.Equal(0.8f, source.volume);

		// A track asked for while fading out waits for the fade to end, then fades in
		music.Play("audio/music/ActionMusic");
		Engine.Run(0.25f);
		music.Play("audio/music/ScaryMusic");
		Engine.Run(0.5f);
		Assert.Equal("MenuMusic", source.clip.name);
		Engine.Run(0.5f);
		Assert.Equal("ScaryMusic", source.clip.name);

		// The volume set mid-fade applies at once, scaled by the fade
		float before = source.volume;
		music.volume = 0.4f;
		// Halving the set volume halves the current faded source volume, compared to three decimal
		// places.
		Assert.Equal(before / 2, source.volume, 3);

		// Playing the same track again changes nothing; a missing one fails
		Assert.True(music.Play("audio/music/ScaryMusic"));
		Assert.False(music.Play("audio/music/Nothing"));
		Engine.Run(1);
		// Once the fade in ends, the source sits at the newly set 0.4.
		Assert.Equal(0.4f, source.volume);

		Assert.True(music.StopInstant());
		Assert.False(source.isPlaying);
		Assert.Null(source.clip);
		// After StopInstant there is nothing left to stop, so Stop reports false.
		Assert.False(music.Stop());
	}

	[Fact]
	public void VoiceStoppedEarlyRestoresItsTextWithoutCallingBack()
	{
		GameRun.Start();
		Text first = new GameObject("first").AddComponent<Text>();
		Text second = new GameObject("second").AddComponent<Text>();
		first.color = Color.black;
		int completed = 0;
		SoundManager.Instance.onVoiceComplete = () => completed++;

		SoundManager.Instance.PlayVO("Intro_T1", first);
		SoundManager.Instance.PlayVO("Intro_T2", second);
		// Starting a second voice ends the first and gives its text back its own colour.
		Assert.Equal(Color.black, first.color);
		Assert.Equal(VOController.TEXT_HIGHLIGHT_COLOR, second.color);
		SoundManager.Instance.StopVO();
		Assert.NotEqual(VOController.TEXT_HIGHLIGHT_COLOR, second.color);
		Engine.Run(1);
		// Stopping a voice early never fires onVoiceComplete, even after the clip's length has
		// passed.
		Assert.Equal(0, completed);

		Assert.False(SoundManager.Instance.PlayVO("Missing", first));
		Assert.Contains("[warning] Failed to play VO: Missing", Debug.history);
	}
}
