/*
 * Runs the theme settings screen, where fixed rows of buttons page over 8 backgrounds and 12
 * checker pieces. backOffset and pieceOffset give the first item shown in each row. UpdateButtons
 * clamps them and shows scroll arrows only where more items lie off-screen. It then draws each
 * slot's sprite, selection star and lock from AppSettings and Products, and switches the sign-in
 * button between login and logout from the game services connection.
 */
using System.Collections.Generic;
using LORVIVIO.Backgammon;
using LORVIVIO.StateManagement;
using LORVIVIO.StateManagement.Controllers;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;

public class SettingsUIController : StateControllerUiBehaviour
{
    /// <summary>
    /// Items with index 0 to 3 stay free; the rest need the themes purchase.
    /// </summary>
    private const int UnlockedItems = 4;

    public GameActionButton BackButton;
    public GameActionButton BackLeftButton;
    public GameActionButton BackRightButton;
    public GameActionButton PieceLeftButton;
    public GameActionButton PieceRightButton;
    public List<GameActionButton> BackButtons;
    public List<GameActionButton> PieceButtons;
    public GameActionButton GoogleButton;

    public Text TitleText;
    public Text BoardText;
    public Text PieceText;
    public Text PlayerNameText;

    public int backOffset = 0;
    public int pieceOffset = 0;

    private static AppSettings Settings => Main.Instance.AppSettings;

    protected override void Awake()
    {
        base.Awake();

        BackButton.RegisterClick(GameAction.BackButton);

        BackLeftButton.RegisterClick(GameAction.SettingsScrollBack, -1);
        BackRightButton.RegisterClick(GameAction.SettingsScrollBack, 1);
        PieceLeftButton.RegisterClick(GameAction.SettingsScrollPiece, -1);
        PieceRightButton.RegisterClick(GameAction.SettingsScrollPiece, 1);

        // Selection buttons pass their slot index, not the item index, so mapping a click to an
        // item needs the current offset added.
        for (var i = 0; i < BackButtons.Count; i++)
        {
            BackButtons[i].RegisterClick(GameAction.SettingsSelectBack, i);
        }

        for (var i = 0; i < PieceButtons.Count; i++)
        {
            PieceButtons[i].RegisterClick(GameAction.SettingsSelectPiece, i);
        }

        GoogleButton.RegisterClick(GameAction.SettingsGoogle);

        TitleText.SetLocalizedText("Settings/Title");
        BoardText.SetLocalizedText("Settings/Background");
        PieceText.SetLocalizedText("Settings/PieceColor");
        BackButton.SetLocalizedText("BackButton");
    }

    public void UpdateButtons()
    {
        // Clamps the first visible background so the row never runs past item 8. For example, 3
        // buttons with backOffset 7 gives 8 − 3 = 5, showing items 5 to 7 as back6 to back8.
        if (backOffset < 0)
        {
            backOffset = 0;
        }

        if (backOffset + BackButtons.Count > 8)
        {
            backOffset = 8 - BackButtons.Count;
        }

        if (pieceOffset < 0)
        {
            pieceOffset = 0;
        }

        if (pieceOffset + PieceButtons.Count > 12)
        {
            pieceOffset = 12 - PieceButtons.Count;
        }

        BackLeftButton.GetComponent<AtlasImage>().enabled = backOffset > 0;
        // The right arrow shows only while items remain past the row; at offset 5 with 3 buttons,
        // 5 < 5 fails and it hides.
        BackRightButton.GetComponent<AtlasImage>().enabled = backOffset < 8 - BackButtons.Count;

        PieceLeftButton.GetComponent<AtlasImage>().enabled = pieceOffset > 0;
        PieceRightButton.GetComponent<AtlasImage>().enabled = pieceOffset < 12 - PieceButtons.Count;

        for (var i = 0; i < BackButtons.Count; ++i)
        {
            var tag = BackButtons[i].transform.GetComponentInChildrenWithTag<AtlasImage>("star");
            var index = i + backOffset;
            tag.enabled = (Settings.Background == index);
            BackButtons[i].GetComponent<AtlasImage>()
                .SetSpriteAndMaterialWithName("back" + (index + 1));
            BackButtons[i].transform.GetComponentInChildrenWithTag<AtlasImage>("lock").enabled =
                IsItemLocked(index);
        }

        for (var i = 0; i < PieceButtons.Count; ++i)
        {
            var tag = PieceButtons[i].transform.GetComponentInChildrenWithTag<AtlasImage>("star");
            var index = i + pieceOffset;
            // Player 1's choice is checked first, so if both players hold the same piece the slot
            // shows checker-sel1 only.
            if (Settings.Player1Piece == index)
            {
                tag.enabled = true;
                tag.SetSpriteAndMaterialWithName("checker-sel1");
            }
            else if (Settings.Player2Piece == index)
            {
                tag.enabled = true;
                tag.SetSpriteAndMaterialWithName("checker-sel2");
            }
            else
            {
                tag.enabled = false;
            }

            PieceButtons[i].GetComponent<AtlasImage>()
                .SetSpriteAndMaterialWithName($"checker{index + 1:00}");
            PieceButtons[i].transform.GetComponentInChildrenWithTag<AtlasImage>("lock").enabled =
                IsItemLocked(index);
        }

        // The sign-in button and player name follow the current connection state each time this
        // runs.
        if (Main.Instance.GameServicesManager.IsConnected)
        {
            GoogleButton.GetComponent<AtlasImage>().SetSpriteAndMaterialWithName("logout");
            GoogleButton.SetLocalizedText("Settings/SignOut");
            PlayerNameText.text = Main.Instance.GameServicesManager.PlayerName;
        }
        else
        {
            GoogleButton.GetComponent<AtlasImage>().SetSpriteAndMaterialWithName("login");
            GoogleButton.SetLocalizedText("Settings/SignIn");
            PlayerNameText.text = string.Empty;
        }
    }

    /// <summary>
    /// Example: index 3 is never locked, and index 4 is locked until Products.ThemesUnlocked is
    /// true.
    /// </summary>
    public bool IsItemLocked(int index) => (index >= UnlockedItems) && !Products.ThemesUnlocked;
}
