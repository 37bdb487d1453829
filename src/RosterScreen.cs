/*
 * Shows one locked or unlocked button per species, plus a new-poster marker, all held in
 * serialized lists indexed in the same order as DataManager.Instance.AllSpecies. Awake sets which
 * buttons and markers show, and Start plays the on animation. Interaction opens only when the
 * animator enters the On state. Clicking an unlocked species opens the detail panel, whose poster
 * callback records seen movies and hides the marker. Closing animates off and returns to the main
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RosterScreen : MecanimEventHandler
{
    [SerializeField]
    private List<Button> actorButtonsLocked;
    [SerializeField]
    private List<Button> actorButtonsUnlocked;
    [SerializeField]
    private List<GameObject> newPosterIcons; // one per species

    [SerializeField]
    private Button settingsButton;
    [SerializeField]
    private Button closeButton;

    private void TransitionOn()
    {
        animator.SetBool("IsOn", true);
        // The callback unregisters itself when it runs, so it fires once per transition.
        RegisterOnStateBegin(TransitionOnComplete, "On");
    }

    private void TransitionOnComplete()
    {
        UnRegisterOnStateBegin(TransitionOnComplete, "On");
        // The roster intro message appears only once, and the flag is saved before the message is
        // shown.
        if (!Player.Instance.SeenRoster)
        {
            Player.Instance.SeenRoster = true;
            Player.Instance.Save();
            ScreenManager.Instance.ShowMessagePanel(TutorialText.ROSTER_INTRO);
        }
        GetComponent<CanvasGroup>().interactable = true;
    }

    private void TransitionOff()
    {
        // Interaction is disabled before the animation starts, so no button can be clicked during
        // the transition off.
        GetComponent<CanvasGroup>().interactable = false;
        animator.SetBool("IsOn", false);
        RegisterOnStateBegin(TransitionOffComplete, "Off");
    }

    private void TransitionOffComplete()
    {
        UnRegisterOnStateBegin(TransitionOffComplete, "Off");
        ScreenManager.Instance.ShowMainMenuScreen(true);
    }

    public override void Awake()
    {
        base.Awake();
        GetComponent<CanvasGroup>().interactable = false;
        // Each serialized list needs at least AllSpecies.Count entries, or indexing here throws.
        for (int speciesIndex = 0; speciesIndex < DataManager.Instance.AllSpecies.Count; speciesIndex++)
        {
            // Show recently unlocked icons if necessary
            Species species = DataManager.Instance.AllSpecies[speciesIndex];
            if (Player.Instance.IsSpeciesUnlocked(species.ID))
            {
                // Only unlocked species swap the locked button for the unlocked one; for locked
                // species both buttons keep their state from the scene.
                actorButtonsLocked[speciesIndex].gameObject.SetActive(false);
                actorButtonsUnlocked[speciesIndex].gameObject.SetActive(true);
                newPosterIcons[speciesIndex].SetActive(Player.Instance.SpeciesHasUnseen(species.ID));
            }
            else
            {
                newPosterIcons[speciesIndex].SetActive(false);
            }
        }
    }

    void Start()
    {
        TransitionOn();
    }

    #region Event Handlers

    public void ActorButton_OnClick(int buttonIndex)
    {
        Debug.Log("Show detail for actor " + DataManager.Instance.AllSpecies[buttonIndex].ID);
        Species species = DataManager.Instance.AllSpecies[buttonIndex];
        if (Player.Instance.IsSpeciesUnlocked(species.ID))
        {
            SoundManager.Instance.PlaySFX("click");
            // The second argument is true only when more than one species is unlocked. The
            // callback runs for each poster viewed in the panel.
            ScreenManager.Instance.ShowRosterDetailPanel(buttonIndex, Player.Instance.CountUnlockedSpecies() > 1, RosterDetail_onViewPoster);
        }
        else
        {
            SoundManager.Instance.PlaySFX("incorrect");
            ScreenManager.Instance.ShowErrorPanel(TutorialText.ROSTER_ERROR);
        }
    }

    public void RosterDetail_onViewPoster(string speciesID, Player.MovieGenre genre)
    {
        Debug.Log(string.Format("Viewing poster: {0} {1}", speciesID, ContentUtils.GetGenreID(genre)));
        // The seen state is saved at once, before the marker check below.
        Player.Instance.MarkMovieSeen(speciesID, genre);
        Player.Instance.Save();
        if (!Player.Instance.SpeciesHasUnseen(speciesID))
        {
            // Clear the new icon
            Species species = DataManager.Instance.GetSpecies(speciesID);
            // The marker index is the species' position in AllSpecies, the same order Awake uses.
            int speciesIndex = DataManager.Instance.AllSpecies.IndexOf(species);
            newPosterIcons[speciesIndex].SetActive(false);
            Debug.Log("All active posters have been seen for " + speciesID);
        }
        else
        {
            Debug.Log("There are still unseen posters for " + speciesID);
        }
    }

    public void SettingsButton_OnClick()
    {
        SoundManager.Instance.PlaySFX("click");
        ScreenManager.Instance.ShowSettingsPanel();
    }

    public void CloseButton_OnClick()
    {
        SoundManager.Instance.PlaySFX("rosterClose");
        TransitionOff();
    }

    #endregion
}
