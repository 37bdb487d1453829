using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using CaptureAndSaveLib;

/// <summary>
/// Manages transitions between primary screens: the root object for each screen, where the screen
/// content resides (usually as some kind of canvas UI). Only one screen can be shown at a time. A screen can
/// open multiple child dialogs, e.g. pop-up message box. Such dialogs are open on top of the currently active screen, and
/// all of them are closed when the next screen is shown.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    [SerializeField] private GameObject PREFAB_SPLASH;
    [SerializeField] private GameObject PREFAB_TITLE;
    [SerializeField] private GameObject PREFAB_MAIN_MENU;
    [SerializeField] private GameObject PREFAB_CREDITS;
    [SerializeField] private GameObject PREFAB_SETTINGS;
    [SerializeField] private GameObject PREFAB_TUTORIAL_MESSAGE;
    [SerializeField] private GameObject PREFAB_ERROR_MESSAGE;
    [SerializeField] private GameObject PREFAB_GAMEPLAY;
    [SerializeField] private GameObject PREFAB_ACTOR_DETAIL_GAMEPLAY;
    [SerializeField] private GameObject PREFAB_TRAIT_DETAIL;
    [SerializeField] private GameObject PREFAB_ROSTER;
    [SerializeField] private GameObject PREFAB_ACTOR_DETAIL_ROSTER;
    [SerializeField] private GameObject PREFAB_LEVEL_COMPLETE;
    [SerializeField] private GameObject PREFAB_GAME_COMPLETE;
    [SerializeField] private GameObject screenCanvas;
    [SerializeField] private MecanimEventHandler transitionOverlay;

    [SerializeField] private Camera printerCamera;
    [SerializeField] private CaptureAndSave mobileCaptureTool;

    /// <summary>
    /// The one and only instance of <see cref="ScreenManager"/>.
    /// </summary>
    public static ScreenManager Instance { get; private set; }

    private GameObject currentScreen;
    private GameObject currentDialog;

    /// <summary>
    /// A function to execute when GenericTransition state "ToOn" ends (fade to black). UI controller scripts write this to switch
    /// screens in the middle of the transition. GenericTransition state "ToOff" (fade out of black) does not have specific end action.
    /// </summary>
    private System.Action transitionAction;


    /// <summary>
    /// The camera that renders the printer.
    /// </summary>
    public Camera PrinterCamera
    {
        get { return printerCamera; }
    }


    /// <summary>
    /// Invoked by Unity.
    /// </summary>
    private void Awake()
    {
        // Setup singleton
        Instance = this;

        // Widen the canvas to match the camera's aspect ratio
        RectTransform transform = screenCanvas.GetComponent<RectTransform>();
        // Keeps the canvas height and widens it to the camera ratio. Example: height 1080 on a
        // 2560x1080 camera gives width 2560.
        float aspectRatio = (float)Camera.main.pixelWidth / Camera.main.pixelHeight;
        float newWidth = transform.rect.height * aspectRatio;
        transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);

        // Hide cursor on mobile
        if (Application.isMobilePlatform)
        {
            // Disable cursor
            Cursor.visible = false;

            // Create a 1x1 transparent image and use it as the cursor image
            Texture2D texture = new Texture2D(1, 1);
            // A 1x1 clear texture with hotspot zero replaces the cursor image, so nothing visible
            // is drawn where the cursor sits.
            texture.SetPixel(0, 0, Color.clear);
            texture.Apply();
            Cursor.SetCursor(texture, Vector2.zero, CursorMode.ForceSoftware);
        }

        // Init printing system
        Printing.InitMobile(mobileCaptureTool);

        // Setup overlay
        transitionOverlay.RegisterOnStateEnd(GenericTransition_ToOnComplete, "ToOn");
        transitionOverlay.RegisterOnStateEnd(GenericTransition_ToOffComplete, "ToOff");
        transitionOverlay.gameObject.SetActive(false);

        // Initial screen when game starts
        ShowSplashScreen();
    }


    /// <summary>
    /// Initiates a full-screen generic transition. Prevents interactions with the underlying screen while transitioning.
    /// </summary>
    /// <param name="hiddenAction">Function to execute after transition has faded all the way to black.</param>
    public void DoGenericTransition(System.Action hiddenAction)
    {
        // Prevent interaction
        SetCurrentScreenInteractable(false);

        // End-state is queued for invoke on state end
        transitionAction = hiddenAction;

        // Activate transition overlay, which starts by default with a visual transition to black 
        transitionOverlay.gameObject.SetActive(true);
        // Setting IsOn to true moves the animator to ToOn. GenericTransition_ToOnComplete sets it
        // back to false at the end of that state.
        transitionOverlay.animator.SetBool("IsOn", true);

        // Play transition SFX
        SoundManager.Instance.PlaySFX("screenTransition");
    }

    /// <summary>
    /// Invoked at the end of the state "ToOn" in <see cref="transitionOverlay"/>. Executes pending end-action and fades back in.
    /// </summary>
    private void GenericTransition_ToOnComplete()
    {
        // Invoke end-state action
        if (transitionAction != null)
        {
            // Runs before the lock below, so a screen the action creates is also non-interactable
            // until ToOff ends.
            transitionAction();
            // Cleared so the action runs only once per transition.
            transitionAction = null;
        }

        // Prevent early exit as screen transitions in
        SetCurrentScreenInteractable(false);

        // Trigger state "ToOff"
        transitionOverlay.animator.SetBool("IsOn", false);
    }

    /// <summary>
    /// Invoked at the end of the state "ToOff" in <see cref="transitionOverlay"/>.
    /// </summary>
    private void GenericTransition_ToOffComplete()
    {
        // Hide overlay
        transitionOverlay.gameObject.SetActive(false);

        // New screen is active
        SetCurrentScreenInteractable(true);
    }

    /// <summary>
    /// Enable or disable all interactions in current on-screen canvas group.
    /// </summary>
    /// <param name="interactable">Whether to enable or disable.</param>
    private void SetCurrentScreenInteractable(bool interactable)
    {
        // Locate current screen
        if (currentScreen)
        {
            // Screens without a CanvasGroup are never locked during transitions.
            CanvasGroup group = currentScreen.GetComponent<CanvasGroup>();
            if (group)
                group.interactable = interactable;
        }
    }

    /// <summary>
    /// Show the initial splash screen.
    /// </summary>
    public void ShowSplashScreen()
    {
        // This screen is fully contained and doesn't need extra transitions. It's a splash screen after all
        ShowScreen(PREFAB_SPLASH);
    }

    /// <summary>
    /// Show the title screen. This is the main title screen that displays the logo. This screen is only shown on game
    /// start or after leaving the game. There's no way to return to it within a session.
    /// </summary>
    public void ShowTitleScreen()
    {
        ShowScreen(PREFAB_TITLE);
    }

    /// <summary>
    /// Show the main menu. This screen is shown right after leaving the main game or the roster screens.
    /// </summary>
    public void ShowMainMenuScreen()
    {
        ShowMainMenuScreen(false);
    }

    /// <summary>
    /// Show the main menu. This screen is shown right after leaving the main game or the roster screens.
    /// </summary>
    /// <param name="fromRoster">Whether the screen came from the roster screen.</param>
    public void ShowMainMenuScreen(bool fromRoster)
    {
        ShowScreen(PREFAB_MAIN_MENU);
        // Must follow ShowScreen, which sets currentScreen to the new instance. The main menu
        // prefab must carry a MainMenuScreen component.
        currentScreen.GetComponent<MainMenuScreen>().cameFromRoster = fromRoster;
    }

    /// <summary>
    /// Show the main game screen.
    /// </summary>
    /// <param name="data">Level instance and target genre.</param>
    public void ShowGameplayScreen(LevelInstance data)
    {
        ShowScreen(PREFAB_GAMEPLAY);
        // Init runs in the same frame as Instantiate, before the screen's Start.
        currentScreen.GetComponent<CastingScreen>().Init(data);
    }

    /// <summary>
    /// Show the roster screen that lists all sign-up forms (aka roster entries / species) and all movie posters (aka casting
    /// assignments) printed so far.
    /// </summary>
    public void ShowRosterScreen()
    {
        ShowScreen(PREFAB_ROSTER);
    }

    /// <summary>
    /// Show the level complete screen.
    /// </summary>
    /// <param name="data">Level instance.</param>
    public void ShowLevelCompleteScreen(LevelInstance data)
    {
        ShowScreen(PREFAB_LEVEL_COMPLETE);
        currentScreen.GetComponent<LevelCompleteScreen>().Init(data);
    }

    /// <summary>
    /// Show the game complete screen.
    /// </summary>
    public void ShowGameCompleteScreen()
    {
        ShowScreen(PREFAB_GAME_COMPLETE);
    }

    /// <summary>
    /// Show the credits screen.
    /// </summary>
    public void ShowCreditsScreen()
    {
        ShowScreen(PREFAB_CREDITS);
    }

    /// <summary>
    /// Show the settings modal panel.
    /// </summary>
    public void ShowSettingsPanel()
    {
        ShowDialog(PREFAB_SETTINGS);
    }

    /// <summary>
    /// Show the actor panel for the main gameplay screen.
    /// </summary>
    /// <param name="speciesID">Species to show.</param>
    public void ShowGameplayDetailPanel(string speciesID)
    {
        ShowDialog(PREFAB_ACTOR_DETAIL_GAMEPLAY);
        // Same rule for dialogs: ShowDialog has just set currentDialog, so this prefab must carry
        // a CastingDetailPanel.
        currentDialog.GetComponent<CastingDetailPanel>().Init(speciesID);
    }

    /// <summary>
    /// Show the trait panel for the main gameplay screen.
    /// </summary>
    /// <param name="traitID">Trait that the actor has.</param>
    public void ShowTraitDetailPanel(string traitID)
    {
        Debug.Log("ShowTraitDetailPanel");
        ShowDialog(PREFAB_TRAIT_DETAIL);
        currentDialog.GetComponent<TraitDetailPanel>().Init(traitID);
    }

    /// <summary>
    /// Show the actor panel for the roster screen panel.
    /// </summary>
    /// <param name="speciesIndex">Starting species to show.</param>
    /// <param name="enableNavigation">Whether to enable or disable navigation between actors.</param>
    /// <param name="onViewPoster">Optional action to invoke when "view movie poster" button is clicked.</param>
    public void ShowRosterDetailPanel(int speciesIndex, bool enableNavigation, System.Action<string, Player.MovieGenre> onViewPoster = null)
    {
        ShowDialog(PREFAB_ACTOR_DETAIL_ROSTER);
        RosterDetailPanel panel = currentDialog.GetComponent<RosterDetailPanel>();
        // Each call builds a new panel, so the handler does not pile up across calls.
        if (onViewPoster != null)
            panel.onViewPoster += onViewPoster;
        panel.SetSpeciesIndex(speciesIndex);
        panel.SetNavigationEnabled(enableNavigation);
    }

    /// <summary>
    /// Show tutorial message.
    /// </summary>
    /// <param name="message">Message to show.</param>
    public void ShowMessagePanel(TutorialText message)
    {
        ShowDialog(PREFAB_TUTORIAL_MESSAGE);
        currentDialog.GetComponent<TutorialMessagePanel>().Init(message);
    }

    /// <summary>
    /// Show tutorial messages. Each message is a separate panel.
    /// </summary>
    /// <param name="messages">Messages to show.</param>
    public void ShowMessagePanel(List<TutorialText> messages)
    {
        ShowDialog(PREFAB_TUTORIAL_MESSAGE);
        currentDialog.GetComponent<TutorialMessagePanel>().Init(messages);
    }

    /// <summary>
    /// Show error message.
    /// </summary>
    /// <param name="message">Message to show.</param>
    public void ShowErrorPanel(TutorialText message)
    {
        ShowDialog(PREFAB_ERROR_MESSAGE);
        currentDialog.GetComponent<TutorialMessagePanel>().Init(message);
    }

    /// <summary>
    /// Show error messages. Each message is a separate panel.
    /// </summary>
    /// <param name="messages">Messages to show.</param>
    public void ShowErrorPanel(List<TutorialText> messages)
    {
        ShowDialog(PREFAB_ERROR_MESSAGE);
        currentDialog.GetComponent<TutorialMessagePanel>().Init(messages);
    }

    /// <summary>
    /// Close any currently open dialog.
    /// </summary>
    public void CloseDialog()
    {
        if (currentDialog)
        {
            Destroy(currentDialog);
            // Destroy takes effect at the end of the frame. Clearing the field makes IsDialogOpen
            // report false straight away.
            currentDialog = null;
        }
    }

    /// <summary>
    /// Indicates whether a dialog is open.
    /// </summary>
    /// <returns>True if the screen manager is currently showing a dialog.</returns>
    public bool IsDialogOpen()
    {
        // Unity's bool conversion treats a destroyed object as false, not only a null field.
        return currentDialog;
    }

    /// <summary>
    /// Shows a new screen.
    /// </summary>
    /// <param name="prefab">Screen to show.</param>
    private void ShowScreen(GameObject prefab)
    {
        // Instantiate screen
        GameObject obj = Instantiate(prefab);
        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under the canvas.
        obj.transform.SetParent(screenCanvas.transform, false);

        // Kill previous screen and dialog
        if (currentScreen)
            Destroy(currentScreen);
        // Dialogs belong to the current screen, so a screen change closes any open dialog.
        CloseDialog();

        // Keep transition overlay on top
        transitionOverlay.transform.SetAsLastSibling();
        currentScreen = obj;
    }

    /// <summary>
    /// Shows a new modal dialog on top of the currently active screen.
    /// </summary>
    /// <param name="prefab">Dialog to show.</param>
    private void ShowDialog(GameObject prefab)
    {
        // Instantiate dialog
        GameObject obj = Instantiate(prefab);
        obj.transform.SetParent(screenCanvas.transform, false);

        // Kill previous dialog
        if (currentDialog)
            Destroy(currentDialog);

        // Keep transition overlay on top
        transitionOverlay.transform.SetAsLastSibling();
        currentDialog = obj;
    }
}
