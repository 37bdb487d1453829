/*
 * Waits for the animator to enter the Done state, then unregisters that callback and shows the
 * title screen.
 */
using UnityEngine;

public class SplashScreen : MecanimEventHandler
{
    public override void Awake()
    {
        base.Awake();
        RegisterOnStateBegin(OnAnimComplete, "Done");
    }

    private void OnAnimComplete()
    {
        UnRegisterOnStateBegin(OnAnimComplete, "Done");
        ScreenManager.Instance.ShowTitleScreen();
    }
}
