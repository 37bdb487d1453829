/*
 * Shows one trait's name, description and picture, with optional voice-over. It animates on as
 * soon as it wakes and becomes interactive only once the On state begins. On closing it stops any
 * voice and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TraitDetailPanel : MecanimEventHandler
{

	[SerializeField] GameObject actorMount;
	[SerializeField] Text nameField;
	[SerializeField] Text descriptionField;
	[SerializeField] Button voiceButton;
	[SerializeField] Button closeButton;

	string voiceID;

	public override void Awake()
	{
		base.Awake();

		TransitionOn();
	}

	public void Init(string traitID)
	{
		Trait trait = DataManager.Instance.GetTrait(traitID);

		voiceID = "Description_" + trait.ID;
		nameField.text = trait.Name;
		descriptionField.text = trait.Description;
		// No species ID is passed, unlike the trait pages of the casting panel.
		ContentUtils.MountTraitPic(actorMount, trait.ID, null);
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
		// Voice is stopped and the handler removed before the Off animation, so no completion
		// callback reaches the destroyed panel.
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

	public void VoiceButton_OnClick()
	{
		// Locks the button until the voice ends; the handler removes itself, so each playback
		// re-enables the button once.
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
