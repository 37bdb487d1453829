/*
 * Browses unlocked species one at a time, showing each one's bio art and text plus posters for the
 * movie genres the player has completed with it. SetSpeciesIndex loads a species from
 * DataManager.AllSpecies, sizes the genre PageSelector to the completed genres and opens the first
 * unseen poster. SetGenreIndex then mounts that poster and reports it through onViewPoster. The
 * previous and next buttons wrap around the species list and skip locked entries. The panel
 * animates on in Awake, becomes interactive only after the On state begins, and destroys itself
 * after Off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RosterDetailPanel : MecanimEventHandler
{

	[SerializeField] GameObject actorBgMount;
	[SerializeField] GameObject actorMount;
	[SerializeField] GameObject posterMount;
	[SerializeField] Text nameField;
	[SerializeField] Text descriptionField;
	[SerializeField] MobileAlertPanel printAlert;
	[SerializeField] PageSelector genreSelector;
	[SerializeField] Button previousButton;
	[SerializeField] Button nextButton;
	[SerializeField] Button printButton;
	[SerializeField] Button voiceButton;
	[SerializeField] Button closeButton;
	/// <summary>
	/// Invoked with the species ID and genre each time a poster is mounted.
	/// </summary>
	public System.Action<string, Player.MovieGenre> onViewPoster;

	/// <summary>
	/// Both indexes start at -1 and are valid only after SetSpeciesIndex has run.
	/// </summary>
	int speciesIndex = -1;
	int genreIndex = -1;
	string voiceID;
	List<Player.MovieGenre> genres;

	public override void Awake()
	{
		base.Awake();

		genreSelector.onPageSelected += GenreSelector_OnPageSelected;

		// The print button is hidden entirely when printing is off; otherwise SetSpeciesIndex
		// enables it only for species with at least one completed genre.
		if (!Player.Instance.PrintingEnabled)
		{
			printButton.gameObject.SetActive(false);
		}

		TransitionOn();
	}

	void TransitionOn()
	{
		GetComponent<CanvasGroup>().interactable = false;

		animator.SetBool("IsOn", true);
		RegisterOnStateBegin(TransitionOnComplete, "On", DEFAULT_LAYER_NAME);
	}

	void TransitionOnComplete()
	{
		UnRegisterOnStateBegin(TransitionOnComplete, "On", DEFAULT_LAYER_NAME);
		GetComponent<CanvasGroup>().interactable = true;
	}

	void TransitionOff()
	{
		GetComponent<CanvasGroup>().interactable = false;
		SoundManager.Instance.onVoiceComplete -= Voice_onComplete;
		SoundManager.Instance.StopVO();

		animator.SetBool("IsOn", false);
		RegisterOnStateBegin(TransitionOffComplete, "Off", DEFAULT_LAYER_NAME);
	}

	void TransitionOffComplete()
	{
		UnRegisterOnStateBegin(TransitionOffComplete, "Off", DEFAULT_LAYER_NAME);

		Destroy(gameObject);
	}

	public void SetSpeciesIndex(int index)
	{
		speciesIndex = index;

		Species species = DataManager.Instance.AllSpecies[speciesIndex];
		genres = Player.Instance.GetCompletedGenres(species.ID);

		nameField.text = species.Name;
		descriptionField.text = species.Description;
		SoundManager.Instance.onVoiceComplete -= Voice_onComplete;
		SoundManager.Instance.StopVO();
		voiceButton.interactable = true;
		printButton.interactable = genres.Count > 0;

		voiceID = "Description_" + species.ID;
		ContentUtils.MountBioPic(actorMount, species.ID, actorBgMount);

		SoundManager.Instance.PlaySFX("actors/actor_" + species.ID);

		// A species with no completed genres gets zero pages, and SetGenreIndex then shows no
		// poster.
		genreSelector.PageCount = genres.Count;

		int beginIndex = 0;

		// Opens on the first genre whose movie is unseen: with genres [A, B, C] where only A is
		// seen, beginIndex is 1, and if all are seen it stays 0.
		for (int i = 0; i < genres.Count; ++i)
		{
			if (!Player.Instance.IsMovieSeen(species.ID, genres[i]))
			{
				beginIndex = i;
				break;
			}
		}

		// Update page even if index has already been set (e.g. when
		// reopening the panel after updating species info)
		if (genreSelector.SelectedPageIndex == beginIndex)
		{
			SetGenreIndex(beginIndex);
		}
		else
		{
			genreSelector.SelectedPageIndex = beginIndex;
		}
	}

	public void SetGenreIndex(int index)
	{
		genreIndex = index;

		// Checks for an empty list before indexing into it, since a species can have no completed
		// genres.
		if (genres.Count == 0)
		{
			ContentUtils.ClearMount(posterMount);
			return;
		}

		Species species = DataManager.Instance.AllSpecies[speciesIndex];
		Player.MovieGenre genre = genres[genreIndex];

		ContentUtils.MountPoster(posterMount, species.ID, genre);

		if (onViewPoster != null)
		{
			onViewPoster(species.ID, genre);
		}
	}

	public void SetNavigationEnabled(bool enabled)
	{
		previousButton.interactable = enabled;
		nextButton.interactable = enabled;
	}

	void ToPreviousSpecies()
	{
		int count = DataManager.Instance.AllSpecies.Count;
		int nextIndex = speciesIndex;

		while (true)
		{
			// Steps left with wraparound; with 5 species, index 0 goes to 4.
			nextIndex = nextIndex > 0 ? nextIndex - 1 : count - 1;

			// Reaching the starting index again means no other species is unlocked, so the current
			// species stays shown.
			if (nextIndex == speciesIndex)
			{
				break;
			}

			if (Player.Instance.IsSpeciesUnlocked(DataManager.Instance.AllSpecies[nextIndex].ID))
			{
				SetSpeciesIndex(nextIndex);
				break;
			}
		}
	}

	void ToNextSpecies()
	{
		int count = DataManager.Instance.AllSpecies.Count;
		int nextIndex = speciesIndex;

		while (true)
		{
			// The same search to the right, wrapping from the last index back to 0.
			nextIndex = nextIndex < count - 1 ? nextIndex + 1 : 0;

			if (nextIndex == speciesIndex)
			{
				break;
			}

			if (Player.Instance.IsSpeciesUnlocked(DataManager.Instance.AllSpecies[nextIndex].ID))
			{
				SetSpeciesIndex(nextIndex);
				break;
			}
		}
	}

	void ToPreviousGenre()
	{
		SetGenreIndex(genreIndex == 0? genres.Count - 1: genreIndex - 1);
	}

	void ToNextGenre()
	{
		SetGenreIndex(genreIndex == genres.Count - 1? 0: genreIndex + 1);
	}

	public void PreviousButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		ToPreviousSpecies();
	}

	public void NextButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		ToNextSpecies();
	}

	public void GenreSelector_OnPageSelected(int index)
	{
		SoundManager.Instance.PlaySFX("click");
		SetGenreIndex(index);
	}
		
	public void VoiceButton_OnClick()
	{
		if (SoundManager.Instance.PlayVO(voiceID, descriptionField))
		{
			voiceButton.interactable = false;
			SoundManager.Instance.onVoiceComplete += Voice_onComplete;
		}
	}

	void Voice_onComplete()
	{
		SoundManager.Instance.onVoiceComplete -= Voice_onComplete;
		voiceButton.interactable = true;
	}

	public void PrintButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		// Uses genreIndex as set by the most recent SetGenreIndex call.
		ContentUtils.PrintPoster(DataManager.Instance.AllSpecies[speciesIndex].ID, genres[genreIndex]);

		// On mobile platforms the alert panel confirms the print; elsewhere nothing further is
		// shown.
		if (Application.isMobilePlatform)
		{
			printAlert.TransitionOn();
		}
	}

	public void CloseButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		TransitionOff();
	}

}
