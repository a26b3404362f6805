/*
 * Drives the avatar customization screen around one working avatar and one selected feature. Awake
 * wires every button to a game action. UpdateIndices reads the avatar's current value for
 * SelectedFeature, finds its position in the male or female option list to pick the page, stores
 * the additive values, then redraws the colour and option buttons. UpdateOptionButtons fills six
 * slots per page with preview avatars and marks each slot as locked, selected or plain through
 * IsLocked. WorkingAvatar and SelectedFeature must be set before these calls, and UpdateIndices
 * must run before UpdateOptionButtons because it fills SelectedIndices.
 */
using System.Collections.Generic;
using System.Linq;
using LORVIVIO.Backgammon;
using LORVIVIO.EventBus;
using LORVIVIO.Input;
using LORVIVIO.StateManagement;
using LORVIVIO.StateManagement.Controllers;
using LORVIVIO.StateManagement.States;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;

public class CustomizeUIController : StateControllerUiBehaviour
{
	/// <summary>
	/// Option slots per page. OptionButtons and UnlockOptionButtons need at least this many
	/// children, because UpdateOptionButtons reads them by position.
	/// </summary>
	const int NUM_PER_PAGE = 6;
	/// <summary>
	/// Maps each hair-colour button's position to a hair colour index. UpdateColorButtons goes back
	/// from colour to position with IndexOf, so colour 3 belongs to button 1.
	/// </summary>
	public static readonly List<int> ColorIndices = new List<int> { 0, 3, 1, 2, 5, 4 };

	static AppSettings Settings { get { return Main.Instance.AppSettings; } }

	/// <summary>
	/// Zero-based page into the gender-specific option list.
	/// </summary>
	public long CurrentPage;
	public AvatarFeature SelectedFeature;
	public int SelectedPlayer;
	/// <summary>
	/// Raw option value of a single-value feature, not its position in the option list.
	/// </summary>
	public long SelectedIndex;
	/// <summary>
	/// Chosen values of an additive feature, which can hold several at once.
	/// </summary>
	public List<int> SelectedIndices;
	public GameActionButton BackButton;
	public GameObject FeatureButtons;
	public GameObject Category2Buttons;
	public GameObject Category3Buttons;
	public GameObject ColorButtons;
	public GameObject OptionButtons;
	public GameObject UnlockOptionButtons;
	public GameActionButton LeftButton;
	public GameActionButton RightButton;
	public GameActionButton NameButton;
	public GameActionButton ToggleButton;
	public GameActionButton SaveButton;
	public GameActionButton MaleButton;
	public GameActionButton FemaleButton;
	public AvatarController WorkingAvatar;

	/// <summary>
	/// The three facial features, which share the three-button subcategory row with the
	/// accessories.
	/// </summary>
	public bool IsFacialFeature
	{
		get
		{
			if (SelectedFeature == null)
			{
				return false;
			}
			return SelectedFeature == AvatarFeature.FACIAL_HAIR || SelectedFeature == AvatarFeature.SKIN_FEATURES || SelectedFeature == AvatarFeature.FACE_TYPE;
		}
	}

	public bool IsEyeFeature
	{
		get
		{
			if (SelectedFeature == null)
			{
				return false;
			}
			return SelectedFeature == AvatarFeature.EYECOLOR || SelectedFeature == AvatarFeature.EYEBROWS;
		}
	}

	public bool IsAccessory
	{
		get
		{
			if (SelectedFeature == null)
			{
				return false;
			}
			return SelectedFeature == AvatarFeature.HATS || SelectedFeature == AvatarFeature.GLASSES || SelectedFeature == AvatarFeature.JEWELRY;
		}
	}

	/// <summary>
	/// Subcategory button count for the selected feature's group: 3 for facial and accessory
	/// features, 2 for eye features, otherwise 0.
	/// </summary>
	private int NumSubCategories
	{
		get
		{
			if (SelectedFeature == null)
			{
				return 0;
			}
			if (IsFacialFeature)
			{
				return 3;
			}
			if (IsEyeFeature)
			{
				return 2;
			}
			if (IsAccessory)
			{
				return 3;
			}
			return 0;
		}
	}

	/// <summary>
	/// Features whose selection is a list of values (SelectedIndices) rather than the single
	/// SelectedIndex.
	/// </summary>
	public bool IsAdditiveFeature
	{
		get
		{
			if (SelectedFeature == null)
			{
				return false;
			}
			return SelectedFeature == AvatarFeature.JEWELRY || SelectedFeature == AvatarFeature.SKIN_FEATURES;
		}
	}

	/// <summary>
	/// Ceiling division of the option count by the page size. For example, 13 options give (13 + 5)
	/// / 6 = 3 pages, and 0 options give 0.
	/// </summary>
	public int NumPages
	{
		get
		{
			// With no working avatar, the female option list is counted.
			var isMale = false;
			if (WorkingAvatar != null)
			{
				isMale = WorkingAvatar.IsMale;
			}
			var numOptions = 0;
			if (isMale)
			{
				numOptions = SelectedFeature.MaleOptionsList.Count;
			}
			else
			{
				numOptions = SelectedFeature.FemaleOptionsList.Count;
			}

			return (numOptions + NUM_PER_PAGE - 1) / NUM_PER_PAGE;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		BackButton.RegisterClick(GameAction.BackButton);

		// Every child button of a container sends the same action, and both subcategory rows send
		// CustomizeSubcategory.
		UIUtil.RegisterButtonClicks<GameActionButton>(FeatureButtons.GetComponentsInChildren<GameActionButton>().ToList(), GameAction.CustomizeFeature);
		UIUtil.RegisterButtonClicks<GameActionButton>(Category2Buttons.GetComponentsInChildren<GameActionButton>().ToList(), GameAction.CustomizeSubcategory);
		UIUtil.RegisterButtonClicks<GameActionButton>(Category3Buttons.GetComponentsInChildren<GameActionButton>().ToList(), GameAction.CustomizeSubcategory);
		UIUtil.RegisterButtonClicks<GameActionButton>(ColorButtons.GetComponentsInChildren<GameActionButton>().ToList(), GameAction.CustomizeColor);
		UIUtil.RegisterButtonClicks<GameActionButton>(OptionButtons.GetComponentsInChildren<GameActionButton>().ToList(), GameAction.CustomizeOption);
        UIUtil.RegisterButtonClicks<GameActionButton>(UnlockOptionButtons.GetComponentsInChildren<GameActionButton>().ToList(), GameAction.CustomizeOptionUnlock);

		LeftButton.RegisterClick(GameAction.CustomizeLeft);		
		RightButton.RegisterClick(GameAction.CustomizeRight);
		NameButton.RegisterClick(GameAction.CustomizeName);
		ToggleButton.RegisterClick(GameAction.CustomizeToggle);
		SaveButton.RegisterClick(GameAction.CustomizeSave);
		MaleButton.RegisterClick(GameAction.CustomizeMale);
		FemaleButton.RegisterClick(GameAction.CustomizeFemale);

		Helpers.SetLocalizedText(BackButton, "BackButton");
		Helpers.SetLocalizedText(SaveButton, "Avatar/Save");
		Helpers.SetLocalizedText(ToggleButton, "Avatar/Random");
	}

	public void UpdateIndices()
	{
		// SelectedIndex holds the raw value. The loops below turn it into a list position only to
		// choose the page.
		SelectedIndex = (long)WorkingAvatar.GetFeatureValue(SelectedFeature);

		var currentIndex =(long)SelectedIndex;
		var found = false;
		if (WorkingAvatar.IsMale)
		{
			
			var maleIndices = SelectedFeature.MaleOptionsList;
			for (int i = 0; i < maleIndices.Count; i++)
			{ 
				if (maleIndices[i] == SelectedIndex)
				{
					currentIndex = i;
					found = true;
					break;
				}
			}
		}
		else
		{
			var femaleIndices = SelectedFeature.FemaleOptionsList;
			for (int i = 0; i < femaleIndices.Count; i++)
			{
				if (femaleIndices[i] == SelectedIndex)
				{
					currentIndex = i;
					found = true;
					break;
				}
			}
		}

		// For example, a value found at list position 8 lands on page 8 / 6 = 1. A value missing
		// from the list resets the page to 0.
		if (found)
		{
			CurrentPage = currentIndex / NUM_PER_PAGE;
		}
		else
		{
			CurrentPage = 0;
		}


		SelectedIndices = WorkingAvatar.GetAdditiveFeatureValue(SelectedFeature);

		UpdateColorButtons();
		UpdateOptionButtons();
	}

	/// <summary>
	/// Maps a slot on the current page to its option value, for example page 1, slot 2 reads list
	/// entry 1 * 6 + 2 = 8.
	/// </summary>
	public long GetCurrentSelectedValue(int index)
	{
		if (WorkingAvatar.IsMale)
		{
			return SelectedFeature.MaleOptionsList[(int)(CurrentPage * NUM_PER_PAGE + index)];
		}
		else
		{
			return SelectedFeature.FemaleOptionsList[(int)(CurrentPage * NUM_PER_PAGE + index)];
		}
	}

	public void UpdateOptionButtons()
	{		
		// On the second page of hair options, slots 3 to 5 are hidden; the loop below skips them.
		if (SelectedFeature.Equals(AvatarFeature.HAIR) && CurrentPage == 1)
		{		
			Helpers.GetChildAt(OptionButtons, 3).SetActive(false);
			Helpers.GetChildAt(OptionButtons, 4).SetActive(false);
			Helpers.GetChildAt(OptionButtons, 5).SetActive(false);
		}
		else
		{
			Helpers.GetChildAt(OptionButtons, 3).SetActive(true);
			Helpers.GetChildAt(OptionButtons, 4).SetActive(true);
			Helpers.GetChildAt(OptionButtons, 5).SetActive(true);
		}

		for (var i = 0; i < NUM_PER_PAGE; i++)
		{
			var button = OptionButtons.transform.GetChild(i);
			var unlockButton = UnlockOptionButtons.transform.GetChild(i);

			// Unlock buttons start hidden on every redraw.
			unlockButton.gameObject.SetActive(false);

			// The slots hidden above are left as they are.
			if (!button.gameObject.activeSelf)
			{
				continue;
			}

			// Star markers on a slot show only while its option is locked.
			UIUtil.GetComponentsInChildrenWithTag<AtlasImage>(button, "star").ToList().ForEach(c =>
			{
				c.gameObject.SetActive(IsLocked(i));
			});
			Helpers.SetLocalizedText(button, "IAP_Short2");
			
			// The sprite name is built from this base, with "-locked" taking priority over
			// "-selected".
			var image = "avatar-dialog-option";
			if (IsLocked(i))
			{
				image += "-locked";
			}
			else
            {
                // Additive features test membership in SelectedIndices; the others compare against
                // SelectedIndex.
                if ((IsAdditiveFeature && SelectedIndices.Contains((int)GetCurrentSelectedValue(i))) || (!IsAdditiveFeature && SelectedIndex == GetCurrentSelectedValue(i)))
                {
                    image += "-selected";
                }
            }
			button.GetComponent<AtlasImage>().SetSpriteAndMaterialWithName(image);

			var avatar = button.GetComponentInChildren<AvatarController>();
			// The preview starts from the working avatar's full code, and only the selected
			// feature is then replaced with this slot's option.
			avatar.AvatarCode = WorkingAvatar.AvatarCode;

			// Additive features take a list, so the single option is wrapped in a one-element
			// list.
			if (SelectedFeature.Equals(AvatarFeature.SKIN_FEATURES) || SelectedFeature.Equals(AvatarFeature.JEWELRY))
			{
				var list = new List<int>();
				list.Add((int)GetCurrentSelectedValue(i));
				avatar.UpdateValues(SelectedFeature, list);
			}
			else
			{
				avatar.UpdateValues(SelectedFeature, GetCurrentSelectedValue(i));
			}
			// Face type is always drawn with the feature. Glasses also draw the eyes and eyebrows,
			// and facial hair also draws the mouth.
			var features = new List<AvatarFeature>();
			features.Add(AvatarFeature.FACE_TYPE);
			features.Add(SelectedFeature);

			var extraOffset = new Vector2();
			if (SelectedFeature.Equals(AvatarFeature.HATS))
			{
				extraOffset = new Vector2(0, 34);
			}
			else if (SelectedFeature.Equals(AvatarFeature.GLASSES))
			{
				features.Add(AvatarFeature.EYEBROWS);
				features.Add(AvatarFeature.EYECOLOR);
			}
			else if (SelectedFeature.Equals(AvatarFeature.FACIAL_HAIR))
			{
				features.Add(AvatarFeature.MOUTH);
			}

			avatar.DrawAvatar(features, false);
		}

		// The page arrows are hidden by disabling their images; they show only where another page
		// exists.
		LeftButton.GetComponent<AtlasImage>().enabled = CurrentPage > 0;
		RightButton.GetComponent<AtlasImage>().enabled = CurrentPage < NumPages - 1;

		// Category3Buttons holds either the facial or the accessory subcategories, so its labels
		// are swapped below.
		Category3Buttons.SetActive(IsFacialFeature || IsAccessory);
		Category2Buttons.SetActive(IsEyeFeature);
		
        Helpers.SetLocalizedText(Category2Buttons.transform.GetChild(0).gameObject, "Avatar/EyeColor");
        Helpers.SetLocalizedText(Category2Buttons.transform.GetChild(1).gameObject, "Avatar/EyeBrows");
            		    
		if (IsFacialFeature)
		{
			Helpers.SetLocalizedText(Category3Buttons.transform.GetChild(0).gameObject, "Avatar/FaceType");
			Helpers.SetLocalizedText(Category3Buttons.transform.GetChild(1).gameObject, "Avatar/SkinFeature");
			Helpers.SetLocalizedText(Category3Buttons.transform.GetChild(2).gameObject, "Avatar/FacialHair");
		}
		else
		{
			Helpers.SetLocalizedText(Category3Buttons.transform.GetChild(0).gameObject, "Avatar/Hats");
			Helpers.SetLocalizedText(Category3Buttons.transform.GetChild(1).gameObject, "Avatar/Glasses");
			Helpers.SetLocalizedText(Category3Buttons.transform.GetChild(2).gameObject, "Avatar/Jewelry");
		}
	}

	/// <summary>
	/// Takes a slot on the current page and looks its option up by value in
	/// SelectedFeature.Options. For hair, the star flag is ignored: values below 8 are locked only
	/// with hair colour 4 or 5 and avatars not purchased. For other features, a starred option is
	/// locked only for clothes, glasses, hats and jewelry until avatars are purchased. Every other
	/// case is unlocked.
	/// </summary>
	public bool IsLocked(int i)
	{
		var value = GetCurrentSelectedValue(i);

		var option = SelectedFeature.Options[value];
		var isStarOption = option.locked;

		if (SelectedFeature == AvatarFeature.HAIR)
        {
			var hairColorIndex = WorkingAvatar.HairColorIndex;

            if (value < 8)
            {
                if ((hairColorIndex == 4) || (hairColorIndex == 5))
                {
                    return !LORVIVIO.Backgammon.Products.AvatarsUnlocked;
                }
            }       
        }
		else if (isStarOption)
        {
			if (SelectedFeature == AvatarFeature.CLOTHES || SelectedFeature == AvatarFeature.GLASSES || SelectedFeature == AvatarFeature.HATS || SelectedFeature == AvatarFeature.JEWELRY)
            {
                return !LORVIVIO.Backgammon.Products.AvatarsUnlocked;
            }	
        }

        return false;
    }
	
    /// <summary>
    /// The colour row appears only for hair.
    /// </summary>
    void UpdateColorButtons()
    {
        if (SelectedFeature == AvatarFeature.HAIR)
        {
            ColorButtons.SetActive(true);

			for (int i = 0; i < ColorButtons.transform.childCount; i++)
			{
				var image = UIUtil.GetComponentInChildrenWithTag<AtlasImage>(ColorButtons.transform.GetChild(i), "star");

				// The star marks the button whose mapped colour equals the avatar's hair colour. A
				// colour missing from ColorIndices gives IndexOf -1, so no star is shown.
				image.enabled = i == ColorIndices.IndexOf(WorkingAvatar.HairColorIndex);
			}
        }
        else
        {
			ColorButtons.SetActive(false);
		}
    }
}
