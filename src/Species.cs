/*
 * Holds a species' display texts, environment names and one movie title per genre. Its trait ID
 * list starts empty and can be filled through the list the property returns, since only the
 * property's setter is private.
 */
using System.Collections.Generic;
using System.Linq;

public class Species
{
	public Species(string id, string name, string description, string cardEnvironment, string posterEnvironment,
		string actionTitle, string comedyTitle, string scaryTitle)
	{
		ID = id;
		Name = name;
		Description = description;
		CardEnvironment = cardEnvironment;
		PosterEnvironment = posterEnvironment;
		ActionTitle = actionTitle;
		ComedyTitle = comedyTitle;
		ScaryTitle = scaryTitle;
		TraitIDs = new List<string>();
	}

	public string ID { get; private set; }
	public string Name { get; private set; }
	public string Description { get; private set; }
	public string CardEnvironment { get; private set; }
	public string PosterEnvironment { get; private set; }
	public string ActionTitle { get; private set; }
	public string ComedyTitle { get; private set; }
	public string ScaryTitle { get; private set; }
	public List<string> TraitIDs { get; private set; }

	/// <summary>
	/// Searches the trait list in order, comparing strings exactly.
	/// </summary>
	public bool HasTrait(string traitID)
	{
		return TraitIDs.Contains(traitID);
	}
	
	/// <summary>
	/// Maps each of the three genres to its title. Any other value, including a combined flag such
	/// as COMEDY | ACTION, throws.
	/// </summary>
	public string GetMovieTitle(Player.MovieGenre genre)
	{
		switch (genre)
		{
			case Player.MovieGenre.ACTION:
				return ActionTitle;
			case Player.MovieGenre.COMEDY:
				return ComedyTitle;
			case Player.MovieGenre.SCARY:
				return ScaryTitle;
		default:
			throw new UnityEngine.UnityException("Invalid genre.");
		}
	}
}
