/*
 * Drives one casting card. The card holds the species shown and an approve or decline state, which
 * is mirrored onto two toggles and a star animator. It plays named Animator states that slide the
 * card between inactive slots, expand it into an active slot and show win or wrong outcomes. Every
 * movement goes through PlayAnimation, which starts a timer coroutine sized to the new state and
 * then raises onAnimComplete with the card, so a caller can chain its next step when the move
 * ends. Init must run first because it sets speciesID and mounts the actor art.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ActorCard : MonoBehaviour
{

	/// <summary>
	/// Format patterns filled in by the slot methods, and each result must match an Animator state
	/// name; for example, slot 0 entering gives TopCardEnterSlot1.
	/// </summary>
	private const string ANIM_ENTER_SLOT = "TopCardEnterSlot{0}";
	private const string ANIM_TO_SLOT = "TopCardSlide{0}to{1}";
	private const string ANIM_TO_ACTIVE = "TopCardExpand{0}";
	private const string ANIM_EXIT_ACTIVE = "TopCardExpandExit{0}";
	private const string ANIM_VICTORY = "TopCardExpandWin{0}";
	private const string ANIM_FAILURE_ENTER = "TopCardExpandEnter{0}WrongX";
	private const string ANIM_FAILURE_EXIT = "TopCardExpandExit{0}WrongX";

	/// <summary>
	/// Raised once per PlayAnimation call, after the played state's length has elapsed; each call
	/// starts its own timer coroutine.
	/// </summary>
	public System.Action<ActorCard> onAnimComplete;
	public ApprovalState state;

	public GameObject actorBgMount;
	public GameObject actorMount;
	public GameObject starMount;
	public GameObject declineOverlay;
	public Toggle approveButton;
	public Toggle declineButton;
	public Button infoButton;

	public enum ApprovalState
	{
		UNDECIDED,
		APPROVED,
		DECLINED
	}

	public string speciesID { get; private set; }

	/// <summary>
	/// Both properties look up the component on every access rather than caching it.
	/// </summary>
	Animator animator { get { return GetComponent<Animator>(); } }
	Animator starAnimator { get { return starMount.GetComponent<Animator>(); } }

	public void Init(string speciesID)
	{
		this.speciesID = speciesID;
		ContentUtils.MountActor(actorMount, speciesID, actorBgMount);
	}

	public void SetButtonsActive(bool active)
	{
		approveButton.interactable = active;
		declineButton.interactable = active;
	}

	/// <summary>
	/// Approval sets StarsEarned to roundIndex + 1, so round 0 shows one star; Decline below sets
	/// only roundIndex stars and also fires Dismiss and shows the overlay.
	/// </summary>
	public void Approve(int roundIndex)
	{
		state = ApprovalState.APPROVED;
		approveButton.isOn = true;
		declineButton.isOn = false;
		starAnimator.SetInteger("StarsEarned", roundIndex + 1);
	}

	public void Decline(int roundIndex)
	{
		state = ApprovalState.DECLINED;
		approveButton.isOn = false;
		declineButton.isOn = true;
		starAnimator.SetInteger("StarsEarned", roundIndex);
		starAnimator.SetTrigger("Dismiss");
		declineOverlay.SetActive(true);
	}

	/// <summary>
	/// Clears only the decision and the toggles; the star display and decline overlay stay until
	/// ClearState.
	/// </summary>
	public void ResetApproval()
	{
		state = ApprovalState.UNDECIDED;
		approveButton.isOn = false;
		declineButton.isOn = false;
	}

	public void ClearState()
	{
		ResetApproval();
		ContentUtils.MountApprovalIconNeutral(starMount);
		declineOverlay.SetActive(false);
	}

	public void EnterInactiveSlot(int slotIndex)
	{
		PlayAnimation(string.Format(ANIM_ENTER_SLOT , slotIndex + 1));
	}

	/// <summary>
	/// Slides in from the slot one further along, so slotIndex 0 plays TopCardSlide2to1.
	/// </summary>
	public void MoveToInactiveSlot(int slotIndex)
	{
		PlayAnimation(string.Format(ANIM_TO_SLOT, slotIndex + 2, slotIndex + 1));
	}

	/// <summary>
	/// Slot 0 plays the bare TopCardExpand state and any other slot plays TopCardExpandRight.
	/// </summary>
	public void MoveToActiveSlot(int slotIndex)
	{
		SoundManager.Instance.PlaySFX("slideIn");
		PlayAnimation(string.Format(ANIM_TO_ACTIVE, slotIndex == 0 ? "" : "Right"));
	}

	/// <summary>
	/// Any state other than APPROVED picks the Wrong exit: slot 1 while undecided plays
	/// TopCardExpandExitRightWrong, and slot 0 when approved plays TopCardExpandExitLeft.
	/// </summary>
	public void ExitActiveSlot(int slotIndex)
	{
		SoundManager.Instance.PlaySFX("slideOut");
		string suffix = slotIndex == 0 ? "Left" : "Right";
		suffix += state == ApprovalState.APPROVED ? string.Empty : "Wrong";
		PlayAnimation(string.Format(ANIM_EXIT_ACTIVE, suffix));
	}

	public void ShowVictory(int slotIndex)
	{
		SoundManager.Instance.PlaySFX("revealAnswer");
		string part = slotIndex == 0 ? "Left" : "Right";
		PlayAnimation(string.Format(ANIM_VICTORY, part));
	}

	public void ShowFailure(int slotIndex)
	{
		SoundManager.Instance.PlaySFX("slideIn");
		string part = slotIndex == 0 ? "Left" : "Right";
		PlayAnimation(string.Format(ANIM_FAILURE_ENTER, part));
	}

	public void HideFailure(int slotIndex)
	{
		SoundManager.Instance.PlaySFX("slideOut");
		string part = slotIndex == 0 ? "Left" : "Right";
		PlayAnimation(string.Format(ANIM_FAILURE_EXIT, part));
	}

	void PlayAnimation(string animName)
	{
		try
		{
			animator.Play(animName);
		}
		catch
		{
			Debug.LogError(string.Format("Failed to play animation '{0}' on card with actor {1}", animName, speciesID));
		}

		StartCoroutine("AnimTimerRoutine");
	}

	/// <summary>
	/// One frame is skipped so the Animator reports the newly played state; the length of that
	/// state on layer 0 then sets the wait before the callback.
	/// </summary>
	IEnumerator AnimTimerRoutine()
	{
		// Wait for animator to actually start state
		yield return null;

		float seconds = animator.GetCurrentAnimatorStateInfo(0).length;

		yield return new WaitForSeconds(seconds);

		DoAnimationCompleteCallback();
	}

	void DoAnimationCompleteCallback()
	{
		if(onAnimComplete != null)
		{
			onAnimComplete(this);
		}
	}

}
