/*
 * Shows and hides a currency panel by setting the Animator integer "State" (1 shows, 0 hides) and
 * drives two CurrencyUpdateSpinning counters from values cached locally. IncrementCurrency pushes
 * whatever UpdateCurrencyValues last stored, so values must be stored before counters are updated.
 * A hide request waits for both counters to finish: ToggleCurrencyWindow turns on this component's
 * Update, which polls the counters each frame and plays the hide state once both are idle. The
 * profile picture comes from the shared CloudSaveHelperFunctions fields, and sign-out goes through
 * two confirmation prompts in InputWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

// This scripts manages how the currency windows appears as well as displays the authenticated user's Steam Profile picture.
public class CurrencyWindowControl : MonoBehaviour
{
    // UI Elements.
    public CurrencyUpdateSpinning Currency1Indicator; // Yellow gems.
    public CurrencyUpdateSpinning Currency2Indicator; // Red gems.
    public Animator CurrencyWindowAnimator;
    public Canvas HolderCanvas;
    public RectTransform CurrencyIndicatorsRectTransform;
    public RawImage ProfilePicture;
    public InputWindowControl InputWindow;
    /// <summary>
    /// When no player picture is set, this texture is written back into
    /// CloudSaveHelperFunctions.PlayerPicture, so later reads of that shared field get the same
    /// texture.
    /// </summary>
    public Texture2D HolderPortrait; // Default portrait used when Steam Profile picture is not accessible.
    public bool MainMenuWindow;
    public MainMenuStart MainMenuStartControl;

    // Control Variables.
    public bool Toggled { get; set; }
    public bool ProfileLoaded { get; set; }
    /// <summary>
    /// Cached balances that CheckCurrencyAvailability compares against. They are not the numbers
    /// the counters are currently showing.
    /// </summary>
    private float Currency1Value;
    private float Currency2Value;
    /// <summary>
    /// Set when a hide is requested while a counter is still running; Update clears it once the
    /// hide is issued.
    /// </summary>
    private bool DelayedHide;
    private string PlayerName;
    private UnityAction PromptedSignInCallbackAction { get; set; }

    public void ToggleCurrencyWindow(bool Visible)
    {
        Toggled = Visible;
        if (Visible)
        {
            // The canvas is turned back on before the show state plays, because HideHolderCanvas
            // turns it off after a hide.
            HolderCanvas.enabled = true;
            CurrencyWindowAnimator.SetInteger("State", 1);

        }
        else
        {
            // A counter stays enabled only while it is animating, so both being disabled means the
            // panel can hide at once.
            if (!Currency1Indicator.enabled && !Currency2Indicator.enabled)
            {
                CurrencyWindowAnimator.SetInteger("State", 0);
            }
            else
            {
                // Wait until all components are ready to callout this function.
                DelayedHide = true;
                // Turning this component on starts the per-frame polling in Update, which turns
                // itself off again after hiding.
                enabled = true;
            }
        }

    }

    // Check if the update has enabled. When it is enabled, once every frame, this function verifies if the update has stopped and whether the currency indicators can be called back to rest.
    private void Update()
    {
        if (DelayedHide)
        {
            if (!Currency1Indicator.enabled && !Currency2Indicator.enabled)
            {
                CurrencyWindowAnimator.SetInteger("State", 0);
                enabled = false;
                DelayedHide = false;
            }
        }
    }

    // State function to indicate readyness and to display the currency values on start-up.
    public void InitiateCurrencyWindow()
    {
        // The Instant updates below show the cached values with no counting animation and no
        // sound.
        CurrencyControl.GetCurrencyValues();
        IncrementCurrency(1, true);
        IncrementCurrency(2, true);

        if (CloudSaveHelperFunctions.PlatformInterfaceStarted)
        {
            SwitchCurrencyControls(true);
        }

        // When both conditions hold, SwitchCurrencyControls runs twice; the second call only
        // reassigns the same name and picture.
        if (!MainMenuWindow)
        {
            SwitchCurrencyControls(true);
        }

    }

    // Updates currency values locally.
    public void UpdateCurrencyValues(float[] CurrencyValues)
    {
        // Expects at least two entries: index 0 feeds currency 1 and index 1 feeds currency 2.
        Currency1Value = CurrencyValues[0];
        Currency2Value = CurrencyValues[1];
    }

    // Forcefully update the currency values.
    public void IncrementCurrency(int CurrencyType, bool Instant = false)
    {
        // The sound only plays when neither counter is already running, so overlapping updates do
        // not replay it.
        bool PlaySound = !Currency1Indicator.enabled && !Currency2Indicator.enabled && !Instant;
        bool ValueIncreased = false;
        if (CurrencyType == 1)
        {
            if (Instant)
            {
                Currency1Indicator.InstantUpdateScore(Currency1Value);
            }
            else
            {
                ValueIncreased = Currency1Indicator.UpdateScore(Currency1Value);
                // The sound also needs a rise: spending from 100 to 80 animates silently, while 80
                // to 100 plays clip 23.
                PlaySound = PlaySound && ValueIncreased;
            }

        }
        // A CurrencyType other than 1 or 2 updates nothing and plays no sound.
        if (CurrencyType == 2)
        {
            if (Instant)
            {
                Currency2Indicator.InstantUpdateScore(Currency2Value);
            }
            else
            {
                ValueIncreased = Currency2Indicator.UpdateScore(Currency2Value);
                PlaySound = PlaySound && ValueIncreased;
            }

        }

        if (PlaySound)
        {
            if (Persist.Sound != null)
            {
                Persist.Sound.AudioPlayOneShot(23);
            }
        }

    }
    // Check Currency Availability.
    public bool CheckCurrencyAvailability(float TransactionValue, int CurrencyType)
    {
        // The comparison is inclusive: with a balance of 50, a cost of 50 returns true and 51
        // returns false. Unknown types fall through to false.
        if (CurrencyType == 1)
        {
            if (TransactionValue <= Currency1Value)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        if (CurrencyType == 2)
        {
            if (TransactionValue <= Currency2Value)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Turns the canvas off so the hidden window stops rendering; ToggleCurrencyWindow(true) turns
    /// it back on.
    /// </summary>
    private void HideHolderCanvas() // Callback from the animator to hide the canvas for this window.
    {
        HolderCanvas.enabled = false;
    }

    /// <summary>
    /// Signing out only clears ProfileLoaded, leaving the name and picture as they were.
    /// </summary>
    public void SwitchCurrencyControls(bool SignedIn) // Update UI elements on sign in and sign out.
    {
        if (SignedIn)
        {
            PlayerName = CloudSaveHelperFunctions.PlayerName;

            // A null picture is replaced with HolderPortrait in the shared static field, so every
            // reader after this sees a texture.
            if (CloudSaveHelperFunctions.PlayerPicture == null) // If the platform is not online, then set to default picture.
            {
                Debug.Log("Using Default Picture.");
                CloudSaveHelperFunctions.PlayerPicture = HolderPortrait;
            }

            ProfilePicture.texture = CloudSaveHelperFunctions.PlayerPicture;

            ProfileLoaded = true;
        }
        else
        {
            ProfileLoaded = false;
        }
    }

    public void TriggerManualSignIn()
    {
        if (MainMenuStartControl.MainMenuButtonsActivated)
        {
        }
    }

    public void TriggerManualSignIn(UnityAction PromptedSignInCallbackActionInput, UnityAction CancelCallback)
    {
        if (MainMenuStartControl.MainMenuButtonsActivated)
        {
        }
    }

    public void TriggerSignOut() // Sign out of platform services.
    {
        if (MainMenuStartControl.MainMenuButtonsActivated)
        {
            string SignOutMessage = "Would you like to sign out " + CloudSaveHelperFunctions.PlayerName + " from the game?";

                // Adds an offline warning when there is no local user, or when the user's image is
                // named "UnityBlack".
                if (Social.localUser == null)
                {
                    SignOutMessage +=
                        "\n\nYou seem to be offline, and if you sign out now, you will have to come online to sign back in.";
                }
                else if (Social.localUser.image.name == "UnityBlack") // Offline default picture.
                {
                    SignOutMessage +=
                        "\n\nYou seem to be offline, and if you sign out now, you wil have to come back online to sign in.";
                }

            // First prompt: "Yes" opens a second confirmation through ConfirmSignOut, and "Cancel"
            // just closes the window.
            InputWindow.InitiateBooleanChoice(SignOutMessage, 0,
                new InputWindowButton
                {
                    ButtonText = "Yes",
                    ButtonColor = Color.yellow,
                    ButtonAction = delegate { ConfirmSignOut(); }
                },
                new InputWindowButton
                {
                    ButtonText = "Cancel",
                    ButtonColor = Color.red,
                    ButtonAction = delegate { },
                    CloseInputWindow = true
                });
        }
    }

    private void ConfirmSignOut() // Sucessful.
    {
        // Second prompt: "Confirm" calls InitiateSignOut and closes the window.
        InputWindow.InitiateBooleanChoice("Click on Confirm to sign out." +
                                          "\n\nYou can sign back in via the yellow button in the top right corner.", 0,
            new InputWindowButton
            {
                ButtonText = "Confirm",
                ButtonColor = Color.yellow,
                ButtonAction = delegate { InitiateSignOut(); },
                CloseInputWindow = true
            },
            new InputWindowButton
            {
                ButtonText = "Cancel",
                ButtonColor = Color.red,
                ButtonAction = delegate { },
                CloseInputWindow = true
            });
    }

    private void SignInFailed()
    {
        // The "Okay!" button clears the pending sign-in callback, so a later ReloadData cannot run
        // it.
        InputWindow.InitiateInformation(
            "There was an error during the sign in process." +
            "\n\nPlease try again later.", new InputWindowButton
            {
                ButtonText = "Okay!",
                CloseInputWindow = true,
                ButtonAction = delegate { PromptedSignInCallbackAction = null; }
            });
    }

    private void InitiateSignOut()
    {
    }

    /// <summary>
    /// Rebuilds the views that depend on saved data in order: the shooter gallery and its
    /// new-unlock cues, the currency counters, the magnet packs, then both play modes. It runs the
    /// pending sign-in callback only when signed in.
    /// </summary>
    private void ReloadData(bool SignedIn)
    {
        MainMenuStartControl.GalleryHolder.ReloadShooters();
        MainMenuStartControl.GalleryHolder.DeactiveNewShooterUnlockFlag();
        ShooterMaterialFunctions.RemoveNewShooterCueValue();
        MainMenuStartControl.ToggleNewCueBallCue(false);

        CurrencyControl.GetCurrencyValues();
        IncrementCurrency(1, true);
        IncrementCurrency(2, true);

        MainMenuStartControl.MagnetLevelSelectionHolder.ReloadMagnetPacks();
        MainMenuStartControl.ArcadePlayControlHolder.SetUp();
        MainMenuStartControl.SpinPlayControlHolder.SetUp();

        if (PromptedSignInCallbackAction != null && SignedIn)
        {
            PromptedSignInCallbackAction();
        }

        // Cleared whether or not it ran, so each stored callback fires at most once.
        PromptedSignInCallbackAction = null;
    }

    public void CloseApplication()
    {
        // The platform client is shut down before the application quits.
        CloudSaveHelperFunctions.TurnOffPlatformClient();
        Application.Quit();
    }
}
