/*
 * Shows a species' detail card as pages chosen through a PageSelector. Page 0 is the summary with
 * the bio picture, page 1 is a close-up, and each later page is one of the species' traits. Awake
 * subscribes to the selector and starts the On transition, and the CanvasGroup stays
 * non-interactive until the animator enters the On state. Closing runs the Off transition and
 * destroys the panel once Off begins. Voice-over for the current page starts from the voice button
 * and is stopped whenever the page changes or the panel closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CastingDetailPanel : MecanimEventHandler
{

	[SerializeField] GameObject actorBgMount;
	[SerializeField] GameObject actorMount;
	[SerializeField] Text nameField;
	[SerializeField] Text descriptionField;
	[SerializeField] PageSelector pageSelector;
	[SerializeField] Button voiceButton;
	[SerializeField] Button closeButton;

	int pageCount = 2;
	string speciesID;
	string voiceID;

	public override void Awake()
	{
		base.Awake();

		pageSelector.onPageSelected += PageSelector_OnPageSelected;

		TransitionOn();
	}

	public void Init(string speciesID)
	{
		this.speciesID = speciesID;
		Species species = DataManager.Instance.GetSpecies(speciesID);
		// Two fixed pages come before the traits, so a species with 3 traits gets 5 pages.
		pageCount = species.TraitIDs.Count + 2;
		pageSelector.PageCount = pageCount;

		// Update page even if index has already been set (e.g. when 
		// reopening the panel after updating species info)
		if (pageSelector.SelectedPageIndex == 0)
		{
			SetPageIndex(0);
		}
		else
		{
			pageSelector.SelectedPageIndex = 0;
		}
	}

	/// <summary>
	/// Stops any voice-over from the previous page and drops its completion handler, so the button
	/// is ready to voice the new page.
	/// </summary>
	public void SetPageIndex(int index)
	{
		SoundManager.Instance.onVoiceComplete -= Voice_onComplete;
		SoundManager.Instance.StopVO();
		voiceButton.interactable = true;

		switch (index)
		{
			case 0:
				ShowSummary();
				break;
			case 1:
				ShowCloseup();
				break;
			default:
				// Pages from 2 on map to trait indexes; for example, page 4 shows
				// species.TraitIDs[2].
				ShowTrait(index - 2);
				break;
		}
	}

	void ShowSummary()
	{
		Species species = DataManager.Instance.GetSpecies(speciesID);

		voiceID = "Description_" + speciesID;
		nameField.text = species.Name;
		descriptionField.text = species.Description;
		ContentUtils.MountBioPic(actorMount, speciesID, actorBgMount);

		// Only the summary page plays the species' actor sound.
		SoundManager.Instance.PlaySFX("actors/actor_" + species.ID);
	}

	/// <summary>
	/// Uses the same voice ID and text as the summary; only the art differs, with the actor mount
	/// cleared and the close-up placed in the background mount.
	/// </summary>
	void ShowCloseup()
	{
		Species species = DataManager.Instance.GetSpecies(speciesID);

		voiceID = "Description_" + speciesID;
		nameField.text = species.Name;
		descriptionField.text = species.Description;
		ContentUtils.ClearMount(actorMount);
		ContentUtils.MountBioCloseup(actorBgMount, speciesID);
	}

	void ShowTrait(int traitIndex)
	{
		Species species = DataManager.Instance.GetSpecies(speciesID);
		Trait trait = DataManager.Instance.GetTrait(species.TraitIDs[traitIndex]);

		voiceID = "Description_" + trait.ID;
		nameField.text = trait.Name;
		descriptionField.text = trait.Description;
		ContentUtils.ClearMount(actorMount);
		ContentUtils.MountTraitPic(actorBgMount, trait.ID, speciesID);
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

		// The panel is destroyed here, so it is not reused after closing.
		Destroy(gameObject);
	}

	public void PageSelector_OnPageSelected(int index)
	{
		SoundManager.Instance.PlaySFX("click");
		SetPageIndex(index);
	}

	public void VoiceButton_OnClick()
	{
		// The button is locked and the one-shot completion handler attached only when PlayVO
		// reports that playback started.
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

	public void CloseButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		TransitionOff();
	}

}
