/*
 * Pairs a level with a genre and fixes a random order for the level's candidate species, so
 * GetCandidateAt(i) walks the candidates in that shuffled order.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelInstance
{
	public LevelInstance(Level level, Player.MovieGenre genre)
	{
		Level = level;
		Genre = genre;

		int count = level.CandidateSpeciesIDs.Count;
		shuffledActorIndices = new List<int>(count);
		for (int i = 0; i < count; i++)
			shuffledActorIndices.Add(i);
		// Fisher–Yates shuffle: each position i swaps with a random index in [i, count), since the
		// int overload of Random.Range excludes its maximum.
		for (int i = 0; i < count; i++)
		{
			int temp = shuffledActorIndices[i];
			int next = Random.Range(i, count);
			shuffledActorIndices[i] = shuffledActorIndices[next];
			shuffledActorIndices[next] = temp;
		}
	}

	List<int> shuffledActorIndices;

	public Level Level { get; private set; }
	public Player.MovieGenre Genre { get; private set; }
	
	public int NumActors
	{
		get { return shuffledActorIndices.Count; }
	}
	public string GetCandidateAt(int index)
	{
		return Level.CandidateSpeciesIDs[shuffledActorIndices[index]];
	}
}
