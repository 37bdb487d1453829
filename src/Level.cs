using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Encapsulates a level's data, e.g. what sign-up forms are used and what options are correct. This class pre-processes the raw data
/// when <see cref="Initialize"/> is called.
/// </summary>
public class Level
{
    /// <summary>
    /// Maximum number of species per level.
    /// </summary>
    public const int MAX_SPECIES = 6;

    /// <summary>
    /// Max number of target traits per level.
    /// </summary>
    public const int MAX_TRAITS = 5; 
    

    /// <summary>
    /// Creates a new level. This is called in load time when parsing the raw data.
    /// </summary>
    /// <param name="id">Unique level ID.</param>
    public Level(string id)
    {
        ID = id;
        CandidateSpeciesIDs = new List<string>(MAX_SPECIES);
        CorrectSpeciesIDs = new List<string>(1);
        TargetTraitIDs = new List<string>(MAX_TRAITS);
    }


    /// <summary>
    /// Unique level ID. Used for data look-up.
    /// </summary>
    public string ID { get; private set; }

    /// <summary>
    /// Which species can get cast for this level.
    /// </summary>
    public List<string> CandidateSpeciesIDs { get; private set; }

    /// <summary>
    /// After <see cref="Initialize"/> is called, this list will contain the correct answers for the level. This list is the subset of
    /// <see cref="CandidateSpeciesIDs"/> where each item has all the <see cref="TargetTraitIDs"/>.
    /// </summary>
    public List<string> CorrectSpeciesIDs { get; private set; }

    /// <summary>
    /// What traits the actors must have for the job.
    /// </summary>
    public List<string> TargetTraitIDs { get; private set; }


    /// <summary>
    /// Computes level values from default data. This function must be called before using the level in gameplay.
    /// </summary>
    public void Initialize()
    {
        // Generate solutions for this level from scratch
        List<int> maxScores = new List<int>(TargetTraitIDs.Count);
        // Resolving IDs needs DataManager's species lookup, so levels can only be initialized
        // after the species table is read. Initialize appends to CorrectSpeciesIDs without
        // clearing it, so it must run only once per level.
        List<Species> maxCandidates = new List<Species>(CandidateSpeciesIDs.Count);
        // After the loop below, the remaining candidates are those holding every target trait.
        // Example: candidates A (x, y), B (x) and C (y) with targets x then y leave A and B after
        // x, and only A after y, so A is the one correct species. With no target traits, every
        // candidate is correct.
        foreach (string id in CandidateSpeciesIDs)
            maxCandidates.Add(DataManager.Instance.GetSpecies(id));

        // We'll assume accomplishing a previous condition is a prerequisite for the next condition, which means a candidate can't get
        // more points by fulfilling a specific predicate unless they've also fulfilled all predicates before it. This array
        // records how many trait points are possible by fulfilling up to the N-1 trait. For example, the first value in the
        // array is the highest number of points a candidate can score by just fulfilling the first trait. The next value is
        // the highest number of points a candidate can score by fulfilling the first and second traits and so on
        for (int conditionIndex = 0; conditionIndex < TargetTraitIDs.Count; conditionIndex++)
        {
            // Reject all candidates who don't have this trait
            for (int index = maxCandidates.Count - 1; index >= 0; index--)
            {
                // Walking backwards lets RemoveAt run without skipping the element that shifts
                // into the removed slot.
                if (!maxCandidates[index].HasTrait(TargetTraitIDs[conditionIndex]))
                    maxCandidates.RemoveAt(index);
            }

            // The max score is the total number of candidates who fulfill this condition and all preceding conditions (since
            // every candidate in this point total has fulfilled all the earlier conditions)
            maxScores.Add(maxCandidates.Count);
        }

        // There's only one perfect score and as we progress through the trait conditions the scores can only go down
        // (since it takes some candidates out along the way). Therefore the last condition and max score are the perfect/correct
        // scores
        foreach (Species species in maxCandidates)
            CorrectSpeciesIDs.Add(species.ID);
    }

    /// <summary>
    /// Checks whether the given species is the right option for the level.
    /// </summary>
    /// <param name="id">Species ID for the given sign-up form. Species must have been selected by player and specified in this level.</param>
    /// <returns>True if the species is one of the correct answers.</returns>
    public bool IsSpeciesCorrect(string id)
    {
        // Only species that fulfill every target trait count
        return CorrectSpeciesIDs.Contains(id);
    }
}
