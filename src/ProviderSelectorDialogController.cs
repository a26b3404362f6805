using System.Collections.Generic;
using Advertising.Backgammon;
using LORVIVIO.Backgammon.Controller.Dialog;
using LORVIVIO.Backgammon.DialogState;
using LORVIVIO.UI;
using Salad.Advertising;
using UnityEngine.UI;

/// <summary>
/// Debug dialog: the ad networks of the selected kind of ad as toggle buttons, ticked when
/// selected, and a button that shows an ad of that kind.
/// </summary>
public class ProviderSelectorDialogController : DialogController
{
	public DialogActionButton InterstitialButton;
	public DialogActionButton VideoButton;
	public DialogActionButton NativeButton;
	public DialogActionButton ShowAdButton;
	public DialogActionButton CloseButton;
	/// <summary>
	/// Selector1 to Selector6 in order; those past the list of networks are hidden.
	/// </summary>
	public DialogActionButton[] ProviderButtons;

	public List<AdProvider> Providers { get; private set; }

	public AdType SelectedAdType { get; set; }

	protected override void Awake()
	{
		base.Awake();
		InterstitialButton.RegisterClick(DialogAction.Interstitial);
		VideoButton.RegisterClick(DialogAction.Video);
		NativeButton.RegisterClick(DialogAction.Native);
		ShowAdButton.RegisterClick(DialogAction.Accept);
		CloseButton.RegisterClick(DialogAction.BackButton);
		for (var i = 0; i < ProviderButtons.Length; i++)
		{
			ProviderButtons[i].RegisterClick(DialogAction.Selector1 + i);
		}
	}

	public void Init()
	{
		UpdateProvidersList();
	}

	public void UpdateProvidersList()
	{
		Providers = AdManager.Instance.Providers[SelectedAdType];
		for (var i = 0; i < ProviderButtons.Length; i++)
		{
			ProviderButtons[i].gameObject.SetActive(i < Providers.Count);
			if (i < Providers.Count)
			{
				SetButtonSelected(i, DebugProviderSelector.SelectedProviders.Contains(Providers[i]));
			}
		}
	}

	/// <summary>
	/// The button's label names the network, with a tick when it is selected.
	/// </summary>
	public void SetButtonSelected(int index, bool selected)
	{
		ProviderButtons[index].GetComponentInChildren<Text>().text = (selected ? "[x] " : "[ ] ") + Providers[index];
	}

	public void ShowAd()
	{
		switch (SelectedAdType)
		{
			case AdType.Video:
				VideoAdController.Instance.PlayVideo(VideoAdZone.EndRound);
				break;
			case AdType.Native:
				NativeAdController.Instance.ShowNative(0);
				break;
			default:
				AdManager.Instance.InterstitialAdController.ShowInterstitial(InterstitialAdZone.EndRound);
				break;
		}
	}
}
