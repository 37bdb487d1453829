using System.Text;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Manages the main game data (traits, species and levels read from the data tables).
/// </summary>
public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Singleton instance.
    /// </summary>
    private static DataManager instance;

    /// <summary>
    /// Look-up table for trait data.
    /// </summary>
    private Dictionary<string, Trait> traitLookup;

    /// <summary>
    /// Look-up table for species data.
    /// </summary>
    private Dictionary<string, Species> speciesLookup;


    /// <summary>
    /// Singleton instance. We disallow uninitialized access to avoid accidental creation of multiple instances.
    /// </summary>
    public static DataManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// A list of all traits available in-game.
    /// </summary>
    public List<Trait> AllTraits { get; private set; }

    /// <summary>
    /// A list of all species available for this level.
    /// </summary>
    public List<Species> AllSpecies { get; private set; }

    /// <summary>
    /// All levels of the game.
    /// </summary>
    public List<Level> Levels { get; private set; }


    /// <summary>
    /// Invoked by Unity.
    /// </summary>
    private void Awake()
    {
        // Fail if called more than once
        if (instance)
            return;
        // A second DataManager returns before this point, so Instance keeps pointing at the first
        // one and the tables are read only once.
        instance = this;

        // Initialize
        Initialize();

        // Log data to console for debugging
        if (Application.isEditor)
        {
            // Building one string keeps the whole dump in a single console entry instead of one
            // entry per row.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("GAME DATA DUMP").AppendLine();

            // All traits
            builder.AppendLine("=== TRAITS ===");
            foreach (Trait trait in AllTraits)
                builder.AppendLine(string.Format("ID={0},\tName={1},\tDescription={2},\tIntroText={3},\tWrongApproveText={4},\tWrongDeclineText={5}," 
                    + "\tDismissalText={6}", trait.ID, trait.Name, trait.Description, trait.IntroText, trait.WrongApproveText, trait.WrongDeclineText, 
                    trait.DismissalText));
            builder.AppendLine();

            // All species
            builder.AppendLine("=== SPECIES ===");
            foreach (Species species in AllSpecies)
                builder.AppendLine(string.Format("ID={0},\tName={1},\tDescription={2},\tCardEnvironment={3},\tPosterEnvironment={4},\tActionTitle={5}," 
                    + "\tComedyTitle={6},\tScaryTitle={7}", species.ID, species.Name, species.Description, species.CardEnvironment,
                    species.PosterEnvironment, species.ActionTitle, species.ComedyTitle, species.ScaryTitle));
            builder.AppendLine();

            // All levels
            builder.AppendLine("=== Levels ===");
            foreach (Level level in Levels)
                builder.AppendLine(string.Format("ID={0},\tTargetTraits={1},\tCandidateSpeciesIDs={2},\tCorrectSpeciesIDs={3}",
                    level.ID, string.Join("+", level.TargetTraitIDs.ToArray()), string.Join("+", level.CandidateSpeciesIDs.ToArray()),
                    string.Join("+", level.CorrectSpeciesIDs.ToArray())));

            // Report
            Debug.Log(builder);
        }
    }

    /// <summary>
    /// Initializes <see cref="AllTraits"/>, <see cref="AllSpecies"/> and <see cref="Levels"/> by reading data from the tables.
    /// </summary>
    private void Initialize()
    {
        // Read traits from file and setup look-up table for quick access later
        AllTraits = ContentReader.ReadTraitTable("data/Traits");
        // Dictionary.Add throws on a repeated key, so every trait ID in the table must be unique.
        traitLookup = new Dictionary<string, Trait>(AllTraits.Count);
        foreach (Trait trait in AllTraits)
            traitLookup.Add(trait.ID, trait);

        // Read species from file and setup look-up table for quick access later
        AllSpecies = ContentReader.ReadSpeciesTable("data/Species");
        // Species IDs must be unique for the same reason. This lookup also has to exist before the
        // levels below are initialized.
        speciesLookup = new Dictionary<string, Species>(AllSpecies.Count);
        foreach (Species species in AllSpecies)
            speciesLookup.Add(species.ID, species);

        // Read levels from file and resolve them so they're ready for use
        Levels = ContentReader.ReadLevelTable("data/Levels");
        // Level.Initialize resolves its candidates through DataManager.Instance.GetSpecies. That
        // works here only because instance was set in Awake before Initialize ran.
        foreach (Level level in Levels)
            level.Initialize();
    }


    /// <summary>
    /// Queries the given trait by ID.
    /// </summary>
    /// <param name="id">Trait ID.</param>
    /// <returns>Trait with given ID. Null if doesn't exist.</returns>
    public Trait GetTrait(string id)
    {
        // Warn about wrong ID in editor
        if (Application.isEditor && !traitLookup.ContainsKey(id))
        {
            Debug.LogError("No trait exists with ID: " + id);
            return null;
        }
        // The missing-ID check runs only in the editor. Elsewhere the ID is looked up directly, so
        // callers should pass IDs from the loaded tables.
        return traitLookup[id];
    }

    /// <summary>
    /// Queries the given species by ID.
    /// </summary>
    /// <param name="id">Species ID.</param>
    /// <returns>Species with given ID. Null if doesn't exist.</returns>
    public Species GetSpecies(string id)
    {
        // Warn about wrong ID in editor
        if (Application.isEditor && !speciesLookup.ContainsKey(id))
        {
            Debug.LogError("No species exists with ID: " + id);
            return null;
        }
        return speciesLookup[id];
    }

    /// <summary>
    /// Queries the given level by ID.
    /// </summary>
    /// <param name="id">Level ID.</param>
    /// <returns>Level with given ID. Logs error if doesn't exist.</returns>
    public Level GetLevel(string id)
    {
        // This is a linear search. If two levels share an ID, the earlier one in the table is
        // returned.
        foreach(Level level in Levels)
        {
            if (level.ID == id)
                return level;
        }
        Debug.LogError("No level exists with ID: " + id);
        return null;
    }

    /// <summary>
    /// Gets the next level the player should play for the specified movie genre. A level can be played multiple times, but
    /// only until its movie is printed. When that happens the level stops showing until all other levels have been seen too.
    /// </summary>
    /// <param name="genre">The type of movie being targeted.</param>
    /// <returns>Level instance to play.</returns>
    public LevelInstance GetNextLevelInstance(Player.MovieGenre genre)
    {
        // Grab all levels that would output a new movie poster if played
        List<Level> validLevels = Levels.FindAll((Level candidate) =>
        {
            // Reject if any of the movie posters would be a duplicate
            foreach (string speciesID in candidate.CorrectSpeciesIDs)
            {
                // A single correct species already completed for this genre removes the whole
                // level, even if its other correct species still lack a poster. A level with no
                // correct species is never removed.
                if (Player.Instance.IsMovieComplete(speciesID, genre))
                    return false;
            }

            return true;
        });

        // If there are no valid movies for this genre, that means every level has already been played. At that point, any level can be served
        Level level = ContentUtils.GetRandom(validLevels.Count > 0 ? validLevels : Levels);
        return new LevelInstance(level, genre);
    }
}
