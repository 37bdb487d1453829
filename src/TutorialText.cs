/*
 * Pairs each tutorial line's text with a voice ID. The lines are grouped into static ordered
 * lists, one per sequence: main menu intro, roster intro, roster error, gameplay intro and award
 * ceremony.
 */
using System.Collections.Generic;

public class TutorialText
{
	/// <summary>
	/// Each voice ID ends with its 1-based position in its list, e.g. LevelSelectIntro_3 is the
	/// third entry.
	/// </summary>
	public static readonly List<TutorialText> MAIN_MENU_INTRO = new List<TutorialText>
	{
		new TutorialText("LevelSelectIntro_1", "Listen up! I am a movie director. I need actors for three types of movies."),
		new TutorialText("LevelSelectIntro_2", "I need actors for spooky movies, comedies, and action movies."),
		new TutorialText("LevelSelectIntro_3", "You can cast actors in a movie by tapping the type of movie!"),
		new TutorialText("LevelSelectIntro_4", "You can see actors you have cast in movies. Just open the actor roster book!"),
		new TutorialText("LevelSelectIntro_5", "I can't wait to see who you choose!")
	};
	public static readonly List<TutorialText> ROSTER_INTRO = new List<TutorialText>
	{
		new TutorialText("ActorRosterIntro_1", "This book has all of the actors who work for the studio."),
		new TutorialText("ActorRosterIntro_2", "Tap on the actors to read about them. You can also see the films they are in!")
	};
	public static readonly List<TutorialText> ROSTER_ERROR = new List<TutorialText>
	{
		new TutorialText("ActorRosterError_1", "You have to cast the actors in a role to see who they are!")
	};
	/// <summary>
	/// Static readonly fixes only the list reference; entries can still be added or removed from
	/// any code at runtime.
	/// </summary>
	public static readonly List<TutorialText> GAMEPLAY_INTRO = new List<TutorialText>
	{
		new TutorialText("GameplayIntro_1", "There are six actors who are trying out for each lead movie role."),
		new TutorialText("GameplayIntro_2", "I will help you by telling you what kind of actor I need."),
		new TutorialText("GameplayIntro_3", "If the actor is a match, give the actor a thumbs up!"),
		new TutorialText("GameplayIntro_4", "If an actor is not a match, give the actor a thumbs down."),
		new TutorialText("GameplayIntro_5", "If you don't know, just tap on the actors to read more about who they are."),
		new TutorialText("GameplayIntro_6", "Once we have a lead actor, we will start filming!")
	};
	public static readonly List<TutorialText> AWARD_CEREMONY = new List<TutorialText>
	{
		new TutorialText("AwardCeremony_1", "The actors you helped to cast in movies chose you for an award! Great job!")
	};

	/// <summary>
	/// Both values are set only here, and the private setters keep each entry unchanged after it is
	/// built.
	/// </summary>
	public TutorialText(string voiceID, string text)
	{
		VoiceID = voiceID;
		Text = text;
	}

	public string VoiceID { get; private set; }
	public string Text { get; private set; }
}
