/*
 * Runs the avatar customization screen for one of two players. On entry it copies that player's
 * stored avatar code and name from the app settings into the UI controller's working avatar, and
 * each later game action edits that working avatar, changes the shown feature or page, or leaves
 * for the game setup state. Edits stay on the working avatar until the save action copies its code
 * back into the settings and saves them; the back action compares codes and asks before discarding
 * anything. The game settings received on entry are kept only to be handed back to the game setup
 * state on each exit this class starts. The name-input and purchase handlers are attached in
 * OnEnter and detached in OnExit, so they react only while this state is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORVIVIO;
using LORVIVIO.Backgammon;
using LORVIVIO.Backgammon.DialogState;
using LORVIVIO.Backgammon.GameState;
using LORVIVIO.Backgammon.Scenes;
using LORVIVIO.StateManagement;
using UnityEngine;

/// <summary>
/// This state is used for customizing your avatar.
/// </summary>
/// <seealso cref="CommonGameState" />
public class CustomizeState : CommonGameState<CustomizeStateController, CustomizeUIController>
{
	// The game settings that we were passed.
	private GameSettings _tempSettings;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomizeState"/> class.
    /// </summary>
    /// <param name="stateManager">The state manager.</param>
    /// <param name="dialogSateManager">The dialog sate manager.</param>
    public CustomizeState(BackgammonGameStateManager stateManager, BackgammonDialogStateManager dialogSateManager)
		: base(stateManager, dialogSateManager)
	{
	}

	/// <summary>
	/// Gets the tag used by the LORVIVIO framework.
	/// </summary>
	/// <value>
	/// The tag.
	/// </value>
	public override string Tag
	{
		get { return Scene.Customize.ToString(); }
	}

	/// <summary>
	/// Gets the name of the level.
	/// </summary>
	/// <value>
	/// The name of the level.
	/// </value>
	public override string LevelName
	{
		// Reuses Tag, so the level for this state is named by the same Scene.Customize string that
		// identifies the state.
		get { return Tag; }
	}

    /// <summary>
    /// Gets the application settings.
    /// </summary>
    /// <value>
    /// The application settings.
    /// </value>
    private AppSettings Settings
    {
        // Looked up through Main.Instance on every access, so reads and writes here always reach
        // the settings object Main currently holds.
        get { return Main.Instance.AppSettings; }
    }

    /// <summary>
    /// Gets the in-app purchase manager.
    /// </summary>
    private LORVIVIO.Billing.BillingManager BillingManager
    {
        get { return Main.Instance.BillingManager; }
    }

    /// <summary>
    /// Called when this state is being entered.
    /// </summary>
    /// <param name="previousState">The previous state.</param>
    /// <param name="data">The data.</param>
    public override void OnEnter(BaseGameState previousState, object data)
    {
        base.OnEnter(previousState, data);
        // The cast throws if data is not a CustomizeStateData, and a null data passes the cast but
        // fails on the next line.
        CustomizeStateData customizeStateData = (CustomizeStateData)data;

        _tempSettings = customizeStateData.GameSettings;
        
        // Index 0 means player 1; any other value is treated as player 2 everywhere in this class.
        UiController.SelectedPlayer = customizeStateData.PlayerIndex;
        // Every entry starts on the face type feature, whatever was shown on the last visit.
        UiController.SelectedFeature = AvatarFeature.FACE_TYPE;

        // The working avatar starts from the saved code, which the back action later compares
        // against to detect unsaved edits.
        UiController.WorkingAvatar.AvatarCode = UiController.SelectedPlayer == 0
            ? Settings.Player1Avatar
            : Settings.Player2Avatar;
        // Runs after the code is set so it works from the loaded avatar, not from whatever the
        // working avatar held before.
        UiController.UpdateIndices();

        UiController.WorkingAvatar.DrawAvatar(false, 0);

        UiController.NameButton.GetComponentInChildren<UnityEngine.UI.Text>().text = UiController.SelectedPlayer == 0
            ? Settings.Player1Name
            : Settings.Player2Name;

        // Detached again in OnExit; without that, the handlers would stay attached after this
        // state is left.
        Main.Instance.InputDialog.OnAccept += InputDialog_OnAccept;
        BillingManager.OnPurchased += BillingManager_OnPurchased;
    }

    /// <summary>
    /// Called when this state is exiting.
    /// </summary>
    /// <param name="nextState">The next state.</param>
    /// <param name="data">The data.</param>
    public override void OnExit(BaseGameState nextState, object data)
    {
        Main.Instance.InputDialog.OnAccept -= InputDialog_OnAccept;
        BillingManager.OnPurchased -= BillingManager_OnPurchased;
        base.OnExit(nextState, data);
    }

    /// <summary>
    /// Handles the OnAccept event of the InputDialog control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="InputDialogEndpoint.OnAcceptEventArgs"/> instance containing the event data.</param>
    private void InputDialog_OnAccept(object sender, InputDialogEndpoint.OnAcceptEventArgs e)
    {
        if (UiController.SelectedPlayer == 0)
        {
            // The accepted text is stored as given, with no trimming or empty check here.
            Settings.Player1Name = e.Value;
        }
        else
        {
            Settings.Player2Name = e.Value;
        }

        // Saved at once, so a rename stays even if the avatar edits are later thrown away with the
        // don't-save action.
        Main.Instance.SaveSettings();

        UiController.NameButton.GetComponentInChildren<UnityEngine.UI.Text>().text = e.Value;
    }

    /// <summary>
    /// Called when an action is being taken.
    /// </summary>
    /// <param name="gameAction">The game action.</param>
    /// <param name="data">The data.</param>
    public override void OnAction(GameAction gameAction, object data)
    {
        switch (gameAction)
        {
            case GameAction.BackButton:
                // The selected player's stored code is compared with the working code, so edits
                // that bring every value back to the original code count as no change and exit
                // without asking.
                long code = UiController.SelectedPlayer == 0 
                    ? Settings.Player1Avatar 
                    : Settings.Player2Avatar;

                if (code != UiController.WorkingAvatar.AvatarCode)
                {
                    // The dialog's buttons come back into OnAction as CustomizeSave or
                    // CustomizeDontSave, and both lead to game setup.
                    DialogStateManager.OpenDialog(
                        DialogStateManager.QuestionDialog, 
                        new QuestionDialogData()
                        {
                            Message = LORVIVIOLocalization.GetLocalizedText("Avatar/SaveWarning", string.Empty),
                            AcceptButtonText = LORVIVIOLocalization.GetLocalizedText("Avatar/SaveAndExit", string.Empty),
                            RejectButtonText = LORVIVIOLocalization.GetLocalizedText("Avatar/DontSave", string.Empty),
                            AcceptAction = GameAction.CustomizeSave,
                            RejectAction = GameAction.CustomizeDontSave
                        });
                }
                else
                {
                    this.ChangeState(this.GameStateManager.GameSetupState, _tempSettings);
                }
                break;
            case GameAction.CustomizeDontSave:
                // Discarding needs no undo because only the working avatar was edited; the
                // settings still hold the old code.
                this.ChangeState(this.GameStateManager.GameSetupState, _tempSettings);
                break;
            case GameAction.CustomizeSave:
                // The whole avatar is stored as one code, so a save replaces every feature of that
                // player at once.
                if (UiController.SelectedPlayer == 0)
                {
                    Settings.Player1Avatar = UiController.WorkingAvatar.AvatarCode;
                }
                else
                {
                    Settings.Player2Avatar = UiController.WorkingAvatar.AvatarCode;
                }

                Main.Instance.SaveSettings();
                this.ChangeState(this.GameStateManager.GameSetupState, _tempSettings);
                break;
            case GameAction.CustomizeToggle:
                // Indices are refreshed before drawing so the option buttons match the new random
                // values.
                UiController.WorkingAvatar.Randomize(true);
                UiController.UpdateIndices();
                UiController.WorkingAvatar.DrawAvatar(false, 0);
                break;
            // Handled here as a no-op so it does not fall through to the base handler.
            case GameAction.CustomizeOptionUnlock:
                break;
            case GameAction.CustomizeOption:
                // data must be a boxed int; the same index is used for the lock check and for
                // looking up the option value.
                int index = (int) data;

                if (UiController.IsLocked(index))
                {
                    Unlock(index);
                    // Returning early skips the update and redraw, so picking a locked option
                    // never changes the avatar.
                    return;
                }

                // Additive features toggle membership in a set of option values, so choosing option
                // 3 twice adds it and then removes it. Other features hold a single value.
                if (UiController.IsAdditiveFeature)
                {
                    int value = (int)UiController.GetCurrentSelectedValue(index);
                    if (UiController.SelectedIndices.Contains(value))
                    {
                        UiController.SelectedIndices.Remove(value);
                    }
                    else
                    {
                        UiController.SelectedIndices.Add(value);
                    }

                    // Additive features receive the whole set, so the avatar holds every selected
                    // value at once.
                    UiController.WorkingAvatar.UpdateValues(UiController.SelectedFeature, UiController.SelectedIndices);
                }
                else
                {
                    UiController.SelectedIndex = UiController.GetCurrentSelectedValue(index);
                    // Single-value features receive only the latest choice, replacing the previous
                    // one.
                    UiController.WorkingAvatar.UpdateValues(UiController.SelectedFeature, UiController.SelectedIndex);
                }

                // Buttons are refreshed after the change so their selected state matches the new
                // value.
                UiController.UpdateOptionButtons();
                UiController.WorkingAvatar.DrawAvatar(false, 0);
                break;
            case GameAction.CustomizeColor:
                // data indexes the static ColorIndices table and the entry found there is written
                // as the hair color; an index outside the table throws.
                UiController.WorkingAvatar.UpdateValues(AvatarFeature.HAIR_COLOR, (long)CustomizeUIController.ColorIndices[(int) data]);
                UiController.UpdateIndices();
                UiController.WorkingAvatar.DrawAvatar(false, 0);
                break;
            case GameAction.CustomizeFeature:
                // Feature tabs map 0 clothes, 1 hats, 2 face type, 3 eye color, 4 mouth, 5 nose, 6
                // hair; any other value keeps the current feature but still refreshes indices.
                if ((int)data == 2)
                {
                    UiController.SelectedFeature = AvatarFeature.FACE_TYPE;
                }
                else if ((int) data == 1)
                {
                    UiController.SelectedFeature = AvatarFeature.HATS;
                }
                else if ((int) data == 0)
                {
                    UiController.SelectedFeature = AvatarFeature.CLOTHES;
                }
                else if ((int)data == 3)
                {
                    UiController.SelectedFeature = AvatarFeature.EYECOLOR;
                }
                else if ((int)data == 4)
                {
                    UiController.SelectedFeature = AvatarFeature.MOUTH;
                }
                else if ((int)data == 5)
                {
                    UiController.SelectedFeature = AvatarFeature.NOSE;
                }
                else if ((int)data == 6)
                {
                    UiController.SelectedFeature = AvatarFeature.HAIR;
                }

                UiController.UpdateIndices();
                break;
            case GameAction.CustomizeSubcategory:
                // The subcategory number means different things per group: facial features give 0
                // face type, 1 skin features, 2 facial hair; accessories give 0 hats, 1 glasses, 2
                // jewelry; the rest give 0 eye color, 1 eyebrows. Values without a match keep the
                // feature.
                if (UiController.IsFacialFeature)
                {
                    if ((int) data == 0)
                    {
                        UiController.SelectedFeature = AvatarFeature.FACE_TYPE;
                    }
                    else if ((int) data == 1)
                    {
                        UiController.SelectedFeature = AvatarFeature.SKIN_FEATURES;
                    }
                    else if ((int) data == 2)
                    {
                        UiController.SelectedFeature = AvatarFeature.FACIAL_HAIR;
                    }
                }
                else if (UiController.IsAccessory)
                {
                    if ((int) data == 0)
                    {
                        UiController.SelectedFeature = AvatarFeature.HATS;
                    }
                    else if ((int)data == 1)
                    {
                        UiController.SelectedFeature = AvatarFeature.GLASSES;
                    }
                    else if ((int)data == 2)
                    {
                        UiController.SelectedFeature = AvatarFeature.JEWELRY;
                    }
                }
                else
                {
                    if ((int) data == 0)
                    {
                        UiController.SelectedFeature = AvatarFeature.EYECOLOR;
                    }
                    else if ((int)data == 1)
                    {
                        UiController.SelectedFeature = AvatarFeature.EYEBROWS;
                    }
                }

                // Refreshes indices for whichever feature is now selected, even when data matched
                // nothing.
                UiController.UpdateIndices();
                break;
            case GameAction.CustomizeLeft:
                // Clamped at zero: pressing left on page 0 stays on page 0.
                UiController.CurrentPage = Math.Max(0L, UiController.CurrentPage - 1L);
                UiController.UpdateOptionButtons();
                break;
            case GameAction.CustomizeRight:
                // Clamped to the last page: with NumPages 3, page 2 plus 1 is held at 2.
                UiController.CurrentPage = Math.Min((long)(UiController.NumPages - 1), UiController.CurrentPage + 1L);
                UiController.UpdateOptionButtons();
                break;
            case GameAction.CustomizeMale:
                // The avatar is redrawn after the indices are refreshed, so the picture and the
                // buttons agree after the change.
                UiController.WorkingAvatar.IsMale = true;
                UiController.UpdateIndices();
                UiController.WorkingAvatar.DrawAvatar(false, 0);
                break;
            case GameAction.CustomizeFemale:
                UiController.WorkingAvatar.IsMale = false;
                UiController.UpdateIndices();
                UiController.WorkingAvatar.DrawAvatar(false, 0);
                break;
            case GameAction.CustomizeName:
                // The dialog is prefilled with the current name; the result reaches
                // InputDialog_OnAccept, which uses SelectedPlayer as it is when the dialog is
                // accepted.
                Main.Instance.InputDialog.ShowDialog(new InputDialogEndpoint.InputDialogParams()
                {
                    title = LORVIVIOLocalization.GetLocalizedText("EnterName", string.Empty),
                    acceptLabel = LORVIVIOLocalization.GetLocalizedText("Okay", string.Empty),
                    rejectLabel = LORVIVIOLocalization.GetLocalizedText("CancelRename", string.Empty),
                    value = UiController.SelectedPlayer == 0 ? Settings.Player1Name : Settings.Player2Name
                });
                break;
            default:
                // Actions not listed above fall through to the shared handling in the base class.
                base.OnAction(gameAction, data);
                break;
        }
    }

    /// <summary>
    /// Unlocks the specified index.
    /// </summary>
    /// <param name="i">The index.</param>
    private void Unlock(int i)
    {
        // Every locked option opens the same unlock dialog with one fixed string argument,
        // whatever the index.
        DialogStateManager.OpenDialog(DialogStateManager.UnlockDialog, "unlock_avatars_backgammon");
    }

    /// <summary>
    /// Handles the OnPurchased event of the BillingManager control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="LORVIVIO.Billing.BillingEventArgs"/> instance containing the event data.</param>
    private void BillingManager_OnPurchased(object sender, LORVIVIO.Billing.BillingEventArgs e)
    {
        // A purchase only redraws the option buttons, so lock states can change without touching
        // the working avatar.
        UiController.UpdateOptionButtons();
    }
}
