/*
 * Loads the save, applies the stored volumes and starts the menu music. It then drives an animator
 * whose HasSave, ConfirmingNewGame and ConfirmingExit values control the panels. Interaction opens
 * only when the animator reaches ActiveNew or ActiveContinue. Leaving for the main menu or credits
 * disables it again before a ScreenManager transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleScreen : MecanimEventHandler
{
    [SerializeField]
    private GameObject newGameConfirmPanel;

    [SerializeField]
    private Button newGameConfirmButton;
    [SerializeField]
    private Button newGameCancelButton;

    [SerializeField]
    private Button settingsButton;
    [SerializeField]
    private Button creditsButton;
    [SerializeField]
    private Button newGameButton;
    [SerializeField]
    private Button continueButton;
    [SerializeField]
    private Button exitButton;

    /// <summary>
    /// Set from Player.HasProgress in Start and cleared after a confirmed reset, so a later New
    /// Game click skips the confirmation.
    /// </summary>
    private bool hasSave;

    public override void Awake()
    {
        base.Awake();
        GetComponent<CanvasGroup>().interactable = false;
        // Both states share one handler that unregisters both, so whichever state is reached first
        // enables interaction, and only once.
        RegisterOnStateBegin(TransitionOnComplete, "ActiveNew");
        RegisterOnStateBegin(TransitionOnComplete, "ActiveContinue");
        if (Application.isWebPlayer)
        {
            exitButton.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        Player.Instance.Load();
        // Player.Load must run before HasProgress and the volumes below are read.
        hasSave = Player.Instance.HasProgress;
        Debug.Log(hasSave ? "Saved game loaded." : "No saved game found.");

        SoundManager.Instance.MusicVolume = Player.Instance.MusicVolume;
        SoundManager.Instance.VoiceVolume = Player.Instance.VoiceVolume;
        SoundManager.Instance.SfxVolume = Player.Instance.SfxVolume;
        SoundManager.Instance.PlayMusic("MenuMusic", true);

        // HasSave is set before the Open trigger, so the animator already has it when Open fires.
        animator.SetBool("HasSave", hasSave);
        animator.SetTrigger("Open");
    }

    private void TransitionOnComplete()
    {
        UnRegisterOnStateBegin(TransitionOnComplete, "ActiveNew");
        UnRegisterOnStateBegin(TransitionOnComplete, "ActiveContinue");
        GetComponent<CanvasGroup>().interactable = true;
    }

    private void ToMainMenu()
    {
        GetComponent<CanvasGroup>().interactable = false;
        animator.SetTrigger("StartGame");
        ScreenManager.Instance.DoGenericTransition(ScreenManager.Instance.ShowMainMenuScreen);
    }

    private void ToCredits()
    {
        GetComponent<CanvasGroup>().interactable = false;
        animator.SetTrigger("StartCredits");
        ScreenManager.Instance.DoGenericTransition(ScreenManager.Instance.ShowCreditsScreen);
    }

    public void SettingsButton_OnClick()
    {
        SoundManager.Instance.PlaySFX("click");
        ScreenManager.Instance.ShowSettingsPanel();
    }

    public void CreditsButton_OnClick()
    {
        SoundManager.Instance.PlaySFX("click");
        ToCredits();
    }

    public void ContinueButton_OnClick()
    {
        SoundManager.Instance.PlaySFX("click");
        ToMainMenu();
    }

    public void NewGameButton_OnClick()
    {
        SoundManager.Instance.PlaySFX("click");
        // With a save present, New Game only opens the confirmation; without one it goes straight
        // to the main menu.
        if (hasSave)
        {
            animator.SetBool("ConfirmingNewGame", true);
        }
        else
        {
            ToMainMenu();
        }
    }

    public void NewGameConfirmPanel_OnConfirm()
    {
        SoundManager.Instance.PlaySFX("click");
        // Progress is reset and saved at once. The screen stays on the title with HasSave false
        // rather than moving on.
        Player.Instance.ResetProgress();
        Player.Instance.Save();
        hasSave = false;
        animator.SetBool("HasSave", false);
        animator.SetBool("ConfirmingNewGame", false);
    }

    public void NewGameConfirmPanel_OnCancel()
    {
        SoundManager.Instance.PlaySFX("click");
        animator.SetBool("ConfirmingNewGame", false);
    }

    public void ExitButton_OnClick()
    {
        SoundManager.Instance.PlaySFX("click");
        animator.SetBool("ConfirmingExit", true);
    }

    public void ExitConfirmPanel_OnConfirm()
    {
        Debug.Log("User exit.");
        // Application.Quit is ignored when running in the editor.
        Application.Quit();
    }

    public void ExitConfirmPanel_OnCancel()
    {
        SoundManager.Instance.PlaySFX("click");
        animator.SetBool("ConfirmingExit", false);
    }
}
