/*
 * Drives the debug dialog for choosing ad providers by hand. The Video, Interstitial and Native
 * actions switch the ad type the controller lists. Accept asks the controller to show an ad, and
 * BackButton closes the dialog. Any other action toggles one listed provider in the shared static
 * DebugProviderSelector selection, and AdManager is then asked to reload its zones.
 */
using System;
using DG.Tweening;
using LORVIVIO.Backgammon.DialogState;
using Salad.Advertising;
using UnityEngine;

public class ProviderSelectorDialogState : CommonDialogState<ProviderSelectorDialogController>
{
    public ProviderSelectorDialogState(BackgammonDialogStateManager stateManager) : base(stateManager)
    {
    }

    public override string DialogName
    {
        get { return "DebugProviderSelector"; }
    }

    public override void OnEnter(BaseDialogState previousState, object data)
    {
        base.OnEnter(previousState, data);
        // The controller is initialised after the base state has entered, so the dialog exists by
        // this point.
        DialogController.Init();
        
    }

    public override void OnAction(DialogAction dialogAction, object data)
    {
        // The raw action value is only used in the final branch, where it indexes the provider
        // buttons.
        var index = (int)dialogAction;
        if (dialogAction == DialogAction.Video)
        {
            DialogController.SelectedAdType = AdType.Video;
            DialogController.UpdateProvidersList();
        }
        else if (dialogAction == DialogAction.Interstitial)
        {
            DialogController.SelectedAdType = AdType.Interstiatial;
            DialogController.UpdateProvidersList();
        }
        else if (dialogAction == DialogAction.Native)
        {
            DialogController.SelectedAdType = AdType.Native;
            DialogController.UpdateProvidersList();

        }
        else if (dialogAction == DialogAction.Accept)
        {
            DialogController.ShowAd();
        }
        else if (dialogAction == DialogAction.BackButton)
        {
            DialogStateManager.CloseCurrentDialogIfPresent();
        }
        else
        {
            // Provider buttons map to actions offset by 13, so action value 15 picks Providers[2]
            // and button 2.
            var provider = DialogController.Providers[index-13];
            // The same index drives both the button highlight and the list change, which keeps the
            // on-screen state in step with SelectedProviders.
            if (DebugProviderSelector.SelectedProviders.Contains(provider))
            {
                DialogController.SetButtonSelected(index-13, false);
                DebugProviderSelector.SelectedProviders.Remove(provider);
            }
            else
            {
                DialogController.SetButtonSelected(index-13, true);
                DebugProviderSelector.SelectedProviders.Add(provider);
            }
            // The reload is requested after every toggle, whether the provider was added or
            // removed.
            AdManager.Instance.ReloadZones();
            
        }


    }
}
