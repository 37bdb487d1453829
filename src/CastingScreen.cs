/*
 * Runs one casting level as a series of rounds, one for each target trait ID in the level, in
 * which the player approves or declines the actors in two active slots while the other cards wait
 * off to the side. Awake sets up empty slots and plays the enter animation. Init must be called
 * before that animation reaches the Active state, because the first round reads the level that
 * Init stores. Once no active card is undecided, ShowNextActorsRoutine files the judged pair as
 * approved or declined and draws the next pair from the waiting queue. When nothing is left to
 * draw, EndRound puts approved cards back in the queue, and StartNextRound either starts the next
 * trait or ends the level with the win animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class CastingScreen : MecanimEventHandler
{
	/// <summary>
	/// Number of on-stage slots. activeCards is kept at exactly this length, and null marks an
	/// empty slot.
	/// </summary>
	private const int numActiveSlots = 2;
	private const int numInactiveSlots = 4;

	private LevelInstance level;
	/// <summary>
	/// Stays -1 until Init. Afterwards it indexes level.Level.TargetTraitIDs, so it must be below
	/// that list's count wherever a trait is looked up.
	/// </summary>
	private int currentRoundIndex = -1;
	/// <summary>
	/// Queue of cards still to be shown this round. PopWaitingActor takes cards from the front.
	/// </summary>
	private List<ActorCard> waitingCards;
	/// <summary>
	/// Cards approved this round. EndRound appends them to waitingCards, so only approved actors
	/// are judged again on later traits.
	/// </summary>
	private List<ActorCard> approvedCards;
	/// <summary>
	/// Cards declined since the last StartNextRound. Only the dismissal animation uses this list.
	/// </summary>
	private List<ActorCard> declinedCards;
	private List<ActorCard> activeCards;
	private TutorialText currentInstructions;

	/// <summary>
	/// Scene cards in deal order. Init indexes this list up to data.NumActors - 1, so it must hold
	/// at least that many cards.
	/// </summary>
	[SerializeField] private List<ActorCard> actorCards;
	[SerializeField] private GameObject directorMount;
	[SerializeField] private Text instructionText;
	[SerializeField] private Button settingsButton;
	[SerializeField] private Button closeButton;

	public override void Awake()
	{
		base.Awake();

		// Screen input stays blocked until the first round's intro voice-over ends in
		// StartFirstRoundRoutine.
		GetComponent<CanvasGroup>().interactable = false;

		waitingCards = new List<ActorCard>();
		approvedCards = new List<ActorCard>();
		declinedCards = new List<ActorCard>();

		// Capacity alone creates no elements, so null placeholders are added below. Every later
		// activeCards[0] and activeCards[1] assignment depends on them.
		activeCards = new List<ActorCard>(numActiveSlots);

		for (int i = 0; i < numActiveSlots; ++i)
		{
			activeCards.Add(null);
		}

		// Every slot is still null here, so this only disables the shared controls.
		DisableCardInput();

		animator.SetTrigger("Enter");

		// The first round starts only when the animator reaches the Active state.
		RegisterOnStateBegin( TransitionOnComplete, "Active" );
	}

	public void Start()
	{
		// The intro message appears once per saved player. The flag is saved before the panel
		// opens, and StartFirstRoundRoutine waits for the panel to close.
		if (!Player.Instance.SeenGameplay)
		{
			Player.Instance.SeenGameplay = true;
			Player.Instance.Save();
			ScreenManager.Instance.ShowMessagePanel(TutorialText.GAMEPLAY_INTRO);
		}
	}

	public void Init(LevelInstance data)
	{
		level = data;
		Debug.Log(string.Format("Initializing level: {0}", data.Level.ID));

		// Deals the first two candidates into the active slots and the rest into the queue. With 6
		// actors, indexes 0–1 become active and 2–5 wait. With only 1 actor, slot 1 stays null.
		for (int i = 0; i < numActiveSlots && i < data.NumActors; i++)
		{
			actorCards[i].Init(data.GetCandidateAt(i));
			activeCards[i] = actorCards[i];
		}

		for (int i = numActiveSlots; i < data.NumActors; i++)
		{
			actorCards[i].Init(data.GetCandidateAt(i));
			waitingCards.Add(actorCards[i]);
		}

		ContentUtils.AddDebugLabel(gameObject, level.Level.ID, new Vector3(0.0f, -470.0f));

		currentRoundIndex = 0;

		SoundManager.Instance.PlayMusic(ContentUtils.GetGenreID(data.Genre) + "Music", true);
	}

	private void TransitionOnComplete()
	{
		// Unregistering first stops a later entry into Active from starting the first round a
		// second time.
		UnRegisterOnStateBegin( TransitionOnComplete, "Active" );

		StartCoroutine("StartFirstRoundRoutine");
	}

	/// <summary>
	/// Registered by CloseButton_OnClick and called once the exit animation reaches ExitToMenu.
	/// </summary>
	private void ExitAnimationComplete()
	{
		UnRegisterOnStateBegin( ExitAnimationComplete, "ExitToMenu" );

		ScreenManager.Instance.ShowMainMenuScreen();
	}

	private void SetInstructionText(string text, string voiceID)
	{
		SetInstructionText(new TutorialText(voiceID, text));
	}

	private void SetInstructionText(TutorialText text)
	{
		currentInstructions = text;

		// A new instruction cancels any text routine and voice-over still running. With empty
		// text, only the voice-over stops and the label keeps its old text.
		StopCoroutine("ShowInstructionTextRoutine");

		SoundManager.Instance.StopVO();

		if (text.Text != string.Empty)
		{
			instructionText.text = text.Text;
			SoundManager.Instance.PlayVO(text.VoiceID, instructionText);
		}
	}

	private IEnumerator ShowInstructionTextRoutine(TutorialText text)
	{
		SoundManager.Instance.PlayVO(text.VoiceID, instructionText);

		int currentCharIndex = 0;

		while (currentCharIndex < text.Text.Length)
		{
			instructionText.text = text.Text.Substring(0, ++currentCharIndex);
			yield return null;
		}
	}

	private IEnumerator StartFirstRoundRoutine()
	{
		DisableCardInput();

		// Waits at least one frame, then keeps waiting while any dialog is open, such as the
		// gameplay intro opened in Start.
		do
		{
			yield return null;
		}
		while (ScreenManager.Instance.IsDialogOpen());

		ContentUtils.MountPrefab(directorMount, ContentUtils.DIRECTOR_SRC_ROUND_START);

		ShowRoundInstructions();

		// Input is enabled only after the trait intro voice-over finishes.
		do
		{
			yield return null;
		}
		while (SoundManager.Instance.isVoicePlaying);

		ContentUtils.MountPrefab(directorMount, ContentUtils.DIRECTOR_SRC_IDLE);

		GetComponent<CanvasGroup>().interactable = true;

		EnableCardInput();
	}

	private void StartNextRound()
	{
		// Declined cards matter only to the round that just ended.
		declinedCards.Clear();

		// Pre-increments the round, then continues only if a trait remains and at least two cards
		// are waiting. With three traits, finishing round 2 makes the index 3, which is not below
		// 3, so the level ends. One leftover waiting card also ends the level.
		if (++currentRoundIndex < level.Level.TargetTraitIDs.Count && waitingCards.Count > 1)
		{
			StartCoroutine("StartNextRoundRoutine");
		}
		else
		{
			EndLevel();
		}
	}

	private IEnumerator StartNextRoundRoutine()
	{
		DisableCardInput();

		ContentUtils.MountPrefab(directorMount, ContentUtils.DIRECTOR_SRC_ROUND_START);

		ShowRoundInstructions();

		do
		{
			yield return null;
		}
		while (SoundManager.Instance.isVoicePlaying);

		ContentUtils.MountPrefab(directorMount, ContentUtils.DIRECTOR_SRC_IDLE);

		//bring in two new actors
		activeCards[0] = PopWaitingActor();
		// PopWaitingActor returns null when the queue is empty. The slot then stays empty, and its
		// animation and pause are skipped.
		if (activeCards[0])
		{
			activeCards[0].MoveToActiveSlot(0);
			yield return new WaitForSeconds(0.5f);
		}

		activeCards[1] = PopWaitingActor();
		if (activeCards[1])
		{
			activeCards[1].MoveToActiveSlot(1);
			yield return new WaitForSeconds(0.5f);
		}

		//check for guaranteed failure
		if (CountActiveActors() == 0)
		{
			yield return new WaitForSeconds(0.5f);
			EndRound();
		}
		else
		{
			EnableCardInput();
		}
	}

	private void ShowNextActors()
	{
		StartCoroutine("ShowNextActorsRoutine");
	}

	private IEnumerator ShowNextActorsRoutine()
	{
		List<ActorCard> formerlyActiveCards = new List<ActorCard>(activeCards);

		DisableCardInput();

		yield return new WaitForSeconds(0.6f);

		//final round: highlight the winner
		if (currentRoundIndex == 2 && approvedCards.Count == 0 && waitingCards.Count == 0)
		{
			// Reached when the round index is 2 and nothing is approved or waiting, so the pair on
			// stage is the last one. One of the two must be approved for a winner to be shown.
			int winnerIndex = -1;
			int loserIndex = -1;
			ActorCard winner;
			ActorCard loser;

			// Slot 0 is checked first, so it wins if both cards are approved.
			if (activeCards[0] && activeCards[0].state == ActorCard.ApprovalState.APPROVED)
			{
				winner = activeCards[0];
				winnerIndex = 0;
				loser = activeCards[1];
				loserIndex = 1;
			}
			else if (activeCards[1] && activeCards[1].state == ActorCard.ApprovalState.APPROVED)
			{
				winner = activeCards[1];
				winnerIndex = 1;
				loser = activeCards[0];
				loserIndex = 0;

			}
			else
			{
				Debug.LogError("Reached ending state for level with no approved actor to highlight");
				yield break;
			}

			//animate difference
			SetInstructionText(string.Empty, string.Empty);

			// The loser slot can be null, in which case only the winner animates.
			if (loser)
			{
				loser.ExitActiveSlot(loserIndex);
				yield return new WaitForSeconds(0.5f);
			}

			ContentUtils.MountPrefab(directorMount, ContentUtils.DIRECTOR_SRC_LEVEL_COMPLETE);

			winner.ShowVictory(winnerIndex);

			yield return new WaitForSeconds(1.0f);

			// Ends the level directly and skips EndRound.
			EndLevel();
			yield break;
		}

		//slide our active cards away
		for (int i = 0; i < activeCards.Count; ++i)
		{
			// Slides each non-empty slot out, 0.2 s apart.
			if (activeCards[i])
			{
				activeCards[i].ExitActiveSlot(i);
				yield return new WaitForSeconds(0.2f);
			}
		}

		yield return new WaitForSeconds(0.8f);

		//bring in two new actors
		activeCards[0] = PopWaitingActor();
		if (activeCards[0])
		{
			activeCards[0].MoveToActiveSlot(0);
			yield return new WaitForSeconds(0.5f);
		}

		activeCards[1] = PopWaitingActor();
		if (activeCards[1])
		{
			activeCards[1].MoveToActiveSlot(1);
			yield return new WaitForSeconds(0.5f);
		}

		//move formerly active cards to the approved or declined pile
		foreach (var card in formerlyActiveCards)
		{
			// Filing happens after the new pair is drawn, so PushApprovedActor places each
			// approved card after the cards still waiting. With 3 waiting and 1 approved, the next
			// approved card goes to inactive slot 4. Null slots are skipped.
			if (card && card.state == ActorCard.ApprovalState.APPROVED)
			{
				PushApprovedActor(card);
			}
			else if (card && card.state == ActorCard.ApprovalState.DECLINED)
			{
				declinedCards.Add(card);
			}
		}

		//check for an opportunity to cut one, if we need to
		if (CountActiveActors() == 0)
		{
			// No new pair could be drawn, so this trait's queue is used up.
			yield return new WaitForSeconds(0.5f);

			SetInstructionText("Great job!", "DismissalBegin");

			do
			{
				yield return null;
			}
			while (SoundManager.Instance.isVoicePlaying);

			// The dismissal animation uses declined indexes 0 and 1, so it needs at least two
			// declined cards. Otherwise the round ends without it.
			if (declinedCards.Count >= 2)
			{
				//make another two cards shrink away
				for (int i = 0; i < 2; ++i)
				{
					declinedCards[i].ShowFailure(i);
					yield return new WaitForSeconds(0.25f);
				}

				//choose a cute dismissal message
				Trait trait = DataManager.Instance.GetTrait(level.Level.TargetTraitIDs[currentRoundIndex]);
				// The voice-over ID is built from the trait ID, in the same form as the Intro_ and
				// Wrong*_ IDs.
				SetInstructionText(trait.DismissalText, "Dismissal_" + trait.ID);

				do
				{
					yield return null;
				}
				while (SoundManager.Instance.isVoicePlaying);

				//bring them back
				for (int i = 0; i < 2; ++i)
				{
					declinedCards[i].HideFailure(i);
					yield return new WaitForSeconds(0.25f);
				}

				yield return new WaitForSeconds(0.5f);

				SetInstructionText("Let's move on to our next trait.", "DismissalEnd");

				do
				{
					yield return null;
				}
				while (SoundManager.Instance.isVoicePlaying);
			}

			//end round with or without dismissal
			EndRound();
		}
		else
		{
			// At least one new card is on stage, so the player judges it next.
			EnableCardInput();
		}
	}

	private void EndRound()
	{
		ConvertApprovedToWaiting();
		StartNextRound();
	}

	private void EndLevel()
	{
		GetComponent<CanvasGroup>().interactable = false;

		// Reads the first correct species, so CorrectSpeciesIDs must not be empty. The IsWater
		// animator flag follows whether that species has trait T1.
		Species s = DataManager.Instance.GetSpecies(level.Level.CorrectSpeciesIDs[0]);
		animator.SetBool("IsWater", s.HasTrait("T1"));
		animator.SetTrigger("Win");

		// WinAnimationComplete opens the level-complete screen once the animator reaches
		// ExitToWin.
		RegisterOnStateBegin( WinAnimationComplete, "ExitToWin" );

		SoundManager.Instance.PlaySFX("revealAnswer");
	}

	private void WinAnimationComplete()
	{
		UnRegisterOnStateBegin( WinAnimationComplete, "ExitToWin" );

		ScreenManager.Instance.DoGenericTransition(() =>
		{
			ScreenManager.Instance.ShowLevelCompleteScreen(level);
		});
	}

	private void ShowRoundInstructions()
	{
		// Requires currentRoundIndex to be within TargetTraitIDs. StartNextRound checks this
		// before the round routine calls here.
		Trait trait = DataManager.Instance.GetTrait(level.Level.TargetTraitIDs[currentRoundIndex]);

		SetInstructionText(trait.IntroText, "Intro_" + trait.ID);

		Debug.Log(string.Format("Starting round {0}: Trait {1}", currentRoundIndex, trait.ID));
	}

	private void EnableCardInput()
	{
		for (int i = 0; i < activeCards.Count; i++)
		{
			if (activeCards[i])
			{
				//capture the local variables
				int buttonIndex = i;

				// Each lambda captures buttonIndex, a fresh copy made on every iteration, so each
				// card reports its own slot. Capturing i, which is shared by all iterations, would
				// give every listener the final value 2. AddListener stacks listeners, so
				// DisableCardInput must run between enables or a click would report more than
				// once.
				activeCards[i].approveButton.onValueChanged.AddListener((bool x) => ApproveButton_OnClick(buttonIndex));
				activeCards[i].declineButton.onValueChanged.AddListener((bool x) => DeclineButton_OnClick(buttonIndex));
				activeCards[i].infoButton.onClick.AddListener(() => ActorCard_onClickInfo(buttonIndex));

				activeCards[i].SetButtonsActive(true);
			}
		}

		// The instruction label's EventTrigger and RolloverCursor, plus the settings and close
		// buttons, are switched together with the cards.
		instructionText.GetComponent<EventTrigger>().enabled = true;
		instructionText.GetComponent<RolloverCursor>().enabled = true;
		settingsButton.interactable = true;
		closeButton.interactable = true;
	}

	private void DisableCardInput()
	{
		for (int i = 0; i < activeCards.Count; i++)
		{
			if (activeCards[i])
			{
				// RemoveAllListeners clears only listeners added from script. Listeners set up in
				// the inspector stay attached.
				activeCards[i].approveButton.onValueChanged.RemoveAllListeners();
				activeCards[i].declineButton.onValueChanged.RemoveAllListeners();
				activeCards[i].infoButton.onClick.RemoveAllListeners();

				activeCards[i].SetButtonsActive(false);
			}
		}

		instructionText.GetComponent<EventTrigger>().enabled = false;
		instructionText.GetComponent<RolloverCursor>().enabled = false;
		settingsButton.interactable = false;
		closeButton.interactable = false;
	}

	private ActorCard PopWaitingActor()
	{
		if (waitingCards.Count > 0)
		{
			// Takes the front card of the queue.
			ActorCard card = waitingCards[0];
			waitingCards.RemoveAt(0);
			// Moves the remaining queue and the approved cards up one slot. With waiting [A,B] and
			// approved [C], popping A moves B to slot 0 and C to slot 1.
			PositionInactiveCards();
			return card;
		}

		return null;
	}

	private void PushApprovedActor(ActorCard card)
	{
		// Approved cards sit after all waiting cards. This index is one past the last occupied
		// inactive slot.
		int index = waitingCards.Count + approvedCards.Count;
		card.EnterInactiveSlot(index);
		approvedCards.Add(card);
	}

	private void ConvertApprovedToWaiting()
	{
		foreach (var card in approvedCards)
		{
			// Resets approval so these cards can be judged again on the next trait.
			card.ResetApproval();
		}

		waitingCards.AddRange(approvedCards);
		// Empties the approved list now that its cards are in the queue.
		approvedCards.RemoveRange(0, approvedCards.Count);
	}

	private void PositionInactiveCards()
	{
		// Lays out waiting cards first and approved cards after them. With 2 waiting and 1
		// approved, the slots are 0–1 and 2.
		for (int i = 0; i < waitingCards.Count; ++i)
		{
			waitingCards[i].MoveToInactiveSlot(i);
		}

		for (int i = 0; i < approvedCards.Count; ++i)
		{
			approvedCards[i].MoveToInactiveSlot(i + waitingCards.Count);
		}
	}

	private int CountActiveActors()
	{
		int count = 0;

		// Counts the non-null slots, so the result is 0 to numActiveSlots.
		foreach (var card in activeCards)
		{
			if (card)
			{
				count += 1;
			}
		}

		return count;
	}

	private bool IsDecisionCorrect(int activeActorIndex, bool approved)
	{
		string correspondingSpecies = activeCards[activeActorIndex].speciesID;
		string targetTrait = level.Level.TargetTraitIDs[currentRoundIndex];

		// A decision is correct when the choice matches whether the species has the round's trait.
		// Approving a species that has the trait is correct, and so is declining one that lacks
		// it. Approving one that lacks it is wrong.
		bool isCorrectApproval = (approved == DataManager.Instance.GetSpecies(correspondingSpecies).HasTrait(targetTrait));
		return isCorrectApproval;
	}

	private void OnActorDecision(int activeActorIndex, bool approved)
	{
		// A wrong decision shows trait-specific feedback and resets the card. The card's buttons
		// stay active, so the player can choose again.
		if (!IsDecisionCorrect(activeActorIndex, approved))
		{
			Trait trait = DataManager.Instance.GetTrait(level.Level.TargetTraitIDs[currentRoundIndex]);
			TutorialText errorText = approved ? new TutorialText("WrongApprove_" + trait.ID, trait.WrongApproveText) : new TutorialText("WrongDecline_" + trait.ID, trait.WrongDeclineText);
			ScreenManager.Instance.ShowErrorPanel(errorText);

			activeCards[activeActorIndex].ResetApproval();

			SoundManager.Instance.PlaySFX("incorrect");

			return;
		}
		
		//correct
		if (approved)
		{
			activeCards[activeActorIndex].Approve(currentRoundIndex);
			SoundManager.Instance.PlaySFX("correctThumbsUp");
		}
		else
		{
			activeCards[activeActorIndex].Decline(currentRoundIndex);
			SoundManager.Instance.PlaySFX("correctThumbsDown");
		}

		// Locks this card after a correct choice.
		activeCards[activeActorIndex].SetButtonsActive(false);

		// Waits until every non-empty slot has been decided. An empty slot never blocks the next
		// pair.
		foreach (var card in activeCards)
		{
			if (card && card.state == ActorCard.ApprovalState.UNDECIDED)
			{
				return;
			}
		}

		ShowNextActors();
	}

	public void ApproveButton_OnClick(int activeActorIndex)
	{
		//ignore uncheck events
		if (!activeCards[activeActorIndex].approveButton.isOn) {
			return;
		}

		Debug.Log(string.Format("Approved actor in active slot {0}", activeActorIndex));

		OnActorDecision(activeActorIndex, true);
	}

	public void DeclineButton_OnClick(int activeActorIndex)
	{
		//ignore uncheck events
		if (!activeCards[activeActorIndex].declineButton.isOn) {
			return;
		}

		Debug.Log(string.Format("Declined actor in active slot {0}", activeActorIndex));

		OnActorDecision(activeActorIndex, false);
	}

	public void ActorCard_onClickInfo(int activeActorIndex)
	{
		// Opens details for the species in the clicked slot, whose index was bound when
		// EnableCardInput attached this handler.
		ScreenManager.Instance.ShowGameplayDetailPanel(activeCards[activeActorIndex].speciesID);
	}

	public void InstructionText_OnClick()
	{	
		SoundManager.Instance.PlaySFX("click");

		// Shows details for the trait of the current round.
		ScreenManager.Instance.ShowTraitDetailPanel(level.Level.TargetTraitIDs[currentRoundIndex]);
	}

	public void SettingsButton_OnClick()
	{
		SoundManager.Instance.PlaySFX("click");
		ScreenManager.Instance.ShowSettingsPanel();
	}

	public void CloseButton_OnClick()
	{
		// Blocks further input while the exit animation plays. Once it reaches ExitToMenu,
		// ExitAnimationComplete opens the main menu.
		GetComponent<CanvasGroup>().interactable = false;

		SoundManager.Instance.PlaySFX("click");

		animator.SetTrigger("Exit");
		RegisterOnStateBegin( ExitAnimationComplete, "ExitToMenu" );
	}
}
