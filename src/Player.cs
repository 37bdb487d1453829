/*
 * Holds the player's options, tutorial flags and per-species movie progress. Each change is
 * mirrored into a PlayerPrefs key, but nothing is written to disk until Save calls
 * PlayerPrefs.Save. Load reads every value back, and it must run before any species query, because
 * it builds the completion dictionary from DataManager's species list. Progress for each species
 * is one int bitmask: each genre owns a "completed" bit and the bit just above it for "seen". The
 * single instance is exposed through Instance, which is set in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Genre values are spaced two bits apart so that value &lt;&lt; 1 gives a spare "seen" bit.
	/// COMEDY uses bits 0 and 1, ACTION bits 2 and 3, and SCARY bits 4 and 5.
	/// </summary>
	public enum MovieGenre
	{
		COMEDY = 1<<0,
		ACTION = 1<<2,
		SCARY = 1<<4
	}

	public static readonly List<MovieGenre> AllGenres = new List<MovieGenre>()
	{
		MovieGenre.COMEDY,
		MovieGenre.ACTION,
		MovieGenre.SCARY
	};

	Dictionary<string, int> speciesCompletion;

	[SerializeField]
	bool seenMainMenu;
	[SerializeField]
	bool seenRoster;
	[SerializeField]
	bool seenGameplay;

	[SerializeField, Range(0f, 1f)]
	float musicVolume = 1f;
	[SerializeField, Range(0f, 1f)]
	float sfxVolume = 1f;
	[SerializeField, Range(0f, 1f)]
	float voiceVolume = 1f;
	[SerializeField]
	bool printingEnabled = true;

	public static Player Instance { get; private set; }

	public float MusicVolume
	{
		get { return musicVolume; }
		set { SetProperty(out musicVolume, value, "opt_musicVolume"); }
	}
	public float SfxVolume
	{
		get { return sfxVolume; }
		set { SetProperty(out sfxVolume, value, "opt_sfxVolume"); }
	}
	public float VoiceVolume
	{
		get { return voiceVolume; }
		set { SetProperty(out voiceVolume, value, "opt_voiceVolume"); }
	}
	public bool PrintingEnabled
	{
		get { return printingEnabled; }
		set { SetProperty(out printingEnabled, value, "opt_allowPrint"); }
	}

	public bool SeenMainMenu
	{
		get { return seenMainMenu; }
		set { SetProperty(out seenMainMenu, value, "seenMainMenu"); }
	}
	public bool SeenRoster
	{
		get { return seenRoster; }
		set { SetProperty(out seenRoster, value, "seenRoster"); }
	}
	public bool SeenGameplay
	{
		get { return seenGameplay; }
		set { SetProperty(out seenGameplay, value, "seenGameplay"); }
	}

	/// <summary>
	/// Progress is judged only by whether the main menu has been seen.
	/// </summary>
	public bool HasProgress { get { return seenMainMenu; } }

	private void Awake()
	{
		Instance = this;
	}

	public void Save()
	{
		PlayerPrefs.Save();
		Debug.Log("Game saved.");
	}
	public void Load()
	{
		// These defaults apply to keys that were never written: full volume, printing on, nothing
		// seen.
		musicVolume = PlayerPrefs.GetFloat("opt_musicVolume", 1f);
		sfxVolume = PlayerPrefs.GetFloat("opt_sfxVolume", 1f);
		voiceVolume = PlayerPrefs.GetFloat("opt_voiceVolume", 1f);
		printingEnabled = PlayerPrefs.GetInt("opt_allowPrint", 1) != 0;
		seenMainMenu = PlayerPrefs.GetInt("seenMainMenu", 0) != 0;
		seenRoster = PlayerPrefs.GetInt("seenRoster", 0) != 0;
		seenGameplay = PlayerPrefs.GetInt("seenGameplay", 0) != 0;

		// Each species ID is used directly as the PlayerPrefs key for its completion mask, with 0
		// (nothing done) as the default.
		speciesCompletion = new Dictionary<string, int>(DataManager.Instance.AllSpecies.Count);
		foreach (Species species in DataManager.Instance.AllSpecies)
			speciesCompletion.Add(species.ID, PlayerPrefs.GetInt(species.ID, 0));
	}
	public void ResetProgress()
	{
		foreach (Species species in DataManager.Instance.AllSpecies)
		{
			speciesCompletion[species.ID] = 0;
			PlayerPrefs.SetInt(species.ID, 0);
		}
		SeenMainMenu = false;
		SeenRoster = false;
		SeenGameplay = false;
	}

	/// <summary>
	/// Sets the genre's completed bit and stores the whole mask. An ID missing from the dictionary
	/// throws, because |= reads the entry first.
	/// </summary>
	public void CompleteMovie(string speciesID, MovieGenre genre)
	{
		speciesCompletion[speciesID] |= (int)genre;
		PlayerPrefs.SetInt(speciesID, speciesCompletion[speciesID]);
		Debug.Log(String.Format("speciesCompletion[{0}] is now {1}", speciesID, speciesCompletion[speciesID]));
	}
	public void MarkMovieSeen(string speciesID, MovieGenre genre)
	{
		// Sets the bit just above the genre's completed bit, e.g. SCARY (16) sets 32.
		speciesCompletion[speciesID] |= (int)genre << 1;
		PlayerPrefs.SetInt(speciesID, speciesCompletion[speciesID]);
		Debug.Log(String.Format("speciesCompletion[{0}] is now {1}", speciesID, speciesCompletion[speciesID]));
	}
	public bool IsMovieComplete(string speciesID, MovieGenre genre)
	{
		return (speciesCompletion[speciesID] & (int)genre) != 0;
	}
	public bool IsMovieSeen(string speciesID, MovieGenre genre)
	{
		return (speciesCompletion[speciesID] & (int)genre << 1) != 0;
	}
	public bool IsSpeciesUnlocked(string speciesID)
	{
		// Any set bit, completed or seen, counts as unlocked.
		return speciesCompletion[speciesID] != 0;
	}
	public bool SpeciesHasUnseen(string speciesID)
	{
		// The mask of all completed bits: 1 | 4 | 16 = 21.
		int fullCompletionMask = 0;
		foreach (MovieGenre genre in AllGenres)
			fullCompletionMask |= (int)genre;

		int sc = speciesCompletion[speciesID];
		// Shifts the seen bits down onto the completed bits and compares the two. Mask 5 (comedy
		// and action completed, none seen) gives 5 against 0, so the result is true. Mask 3
		// (comedy completed and seen) gives 1 against 1, so the result is false.
		return (sc & fullCompletionMask) != ((sc >> 1) & fullCompletionMask);
	}

	public int CountUnlockedSpecies()
	{
		int count = 0;
		foreach (Species species in DataManager.Instance.AllSpecies)
		{
			if (IsSpeciesUnlocked(species.ID))
				count++;
		}
		return count;
	}
	public List<MovieGenre> GetCompletedGenres(string speciesID)
	{
		List<MovieGenre> completed = new List<MovieGenre>(AllGenres.Count);
		foreach (MovieGenre genre in AllGenres)
		{
			if (IsMovieComplete(speciesID, genre))
				completed.Add(genre);
		}
		return completed;
	}

	/// <summary>
	/// Each overload stores the value and writes it under saveKey. Bools are stored as 1 or 0,
	/// which matches the != 0 reads in Load.
	/// </summary>
	private void SetProperty(out string prop, string value, string saveKey)
	{
		prop = value;
		PlayerPrefs.SetString(saveKey, value);
	}
	private void SetProperty(out float prop, float value, string saveKey)
	{
		prop = value;
		PlayerPrefs.SetFloat(saveKey, value);
	}
	private void SetProperty(out int prop, int value, string saveKey)
	{
		prop = value;
		PlayerPrefs.SetInt(saveKey, value);
	}
	private void SetProperty(out bool prop, bool value, string saveKey)
	{
		prop = value;
		PlayerPrefs.SetInt(saveKey, value ? 1 : 0);
	}
}
