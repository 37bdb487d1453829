/*
 * Loads CSV text assets from Resources and turns them into trait, species and level lists. Each
 * method parses the text into a 2D grid with CSVReader. It treats each index of the grid's second
 * dimension as one record and reads that record's fields from fixed indices of the first
 * dimension. All three skip the last two indices of the second dimension, plus a fixed number at
 * its start.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ContentReader
{
    /// <summary>
    /// Reads records from second-dimension indices 1 through GetLength(1) - 3. A grid ten wide
    /// yields indices 1 to 7, which is seven traits, and the capacity listLength - firstIndex
    /// equals that count.
    /// </summary>
    public static List<Trait> ReadTraitTable(string resourcePath)
    {
        // Resources.Load returns null when no text asset exists at the path, and the .text access
        // then throws.
        TextAsset textAsset = Resources.Load<TextAsset>(resourcePath);
        // String always first table, so first index is 1
        string[,] grid = CSVReader.SplitCsvGrid(textAsset.text);
        // If the second dimension has fewer than three entries, the capacity goes negative and the
        // List constructor throws.
        int listLength = grid.GetLength(1) - 2;
        int firstIndex = 1;
        List<Trait> traits = new List<Trait>(listLength - firstIndex);
        for (int colIndex = firstIndex; colIndex < listLength; colIndex++)
        {
            Trait trait = new Trait(
                grid[0, colIndex], grid[1, colIndex], grid[2, colIndex],     // id, name description
                grid[3, colIndex], grid[4, colIndex], grid[5, colIndex],     // bio, gameplayIconResource, rosterIconResource
                grid[6, colIndex]);                                          // closeup
            traits.Add(trait);
        }
        return traits;
    }

    public static List<Species> ReadSpeciesTable(string resourcePath)
    {
        TextAsset textAsset = Resources.Load<TextAsset>(resourcePath);
        string[,] grid = CSVReader.SplitCsvGrid(textAsset.text);
        // The last first-dimension index is left out of the trait-flag scan below.
        int rowCount = grid.GetLength(0) - 1;
        // Needs at least four entries in the second dimension for a non-negative capacity; with
        // ten entries, indices 2 to 7 give six species.
        int listLength = grid.GetLength(1) - 2;
        int firstIndex = 2; // Start at 2 due to human crap & CVS Reader bug
        List<Species> speciesList = new List<Species>(listLength - firstIndex);
        for (int colIndex = firstIndex; colIndex < listLength; colIndex++)
        {
            Species species = new Species(
                grid[0, colIndex], grid[1, colIndex],   // id, name
                grid[2, colIndex], grid[3, colIndex],   // scientificName, description,
                grid[4, colIndex], grid[5, colIndex],   // iconResource, cardEnvironment
                grid[6, colIndex], grid[7, colIndex]);  // posterEnvironment, closeupResource
            // Only an exact lowercase "x" counts as a flag; blanks and any other value leave the
            // trait off.
            for (int rowIndex = 8; rowIndex < rowCount; rowIndex++)
            {
                // Rows from 8 on hold the trait flags; column 0 holds the trait labels
                if (grid[rowIndex, colIndex] == "x")
                {
                    species.TraitIDs.Add(grid[rowIndex, 0]);
                }
            }
            speciesList.Add(species);
        }
        return speciesList;
    }

    public static List<Level> ReadLevelTable(string resourcePath)
    {
        TextAsset textAsset = Resources.Load<TextAsset>(resourcePath);
        string[,] grid = CSVReader.SplitCsvGrid(textAsset.text);
        int listLength = grid.GetLength(1) - 2;
        int firstIndex = 2; // Start at 2 due to human crap & CVS Reader bug
        List<Level> levels = new List<Level>(listLength - firstIndex);
        for (int colIndex = firstIndex; colIndex < listLength; colIndex++)
        {
            Level level = new Level(
                grid[0, colIndex]);                     // id
            // Split keeps spaces around the commas, and an empty cell still adds one empty-string
            // ID.
            level.TargetTraitIDs.AddRange(grid[1, colIndex].Split(','));
            level.CandidateSpeciesIDs.AddRange(grid[2, colIndex].Split(','));
            levels.Add(level);
        }
        return levels;
    }
}
