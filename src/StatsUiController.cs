/*
 * Statistics screen showing games and rounds played and won, their win rates, and counts of
 * doubles, gammons and backgammons, all read from AppSettings. Awake localizes the labels and
 * syncs their sizes in groups. UpdateStats writes the current counters, and ResetStats zeroes them
 * in AppSettings and redraws.
 */
using LORVIVIO.Backgammon;
using LORVIVIO.StateManagement;
using LORVIVIO.StateManagement.Controllers;
using LORVIVIO.UI;
using UnityEngine.UI;

public class StatsUiController : StateControllerUiBehaviour
{
    public GameActionButton BackButton;
    public GameActionButton ResetButton;
    public Text TitleText;
    public Text WonText;
    public Text PlayedText;
    public Text RatioText;
    public Text RoundsText;
    public Text GamesText;
    public Text DoublesText;
    public Text GammonsText;
    public Text BackgammonsText;
    public Text PlayedGamesCountText;
    public Text WonGamesCountText;
    public Text WonGamesRatioText;
    public Text PlayedRoundsCountText;
    public Text WonRoundsCountText;
    public Text WonRoundsRatioText;
    public Text DoublesCountText;
    public Text GammonsCountText;
    public Text BackgammonsCountText;

    private AppSettings Settings => Main.Instance.AppSettings;

    protected override void Awake()
    {
        base.Awake();

        BackButton.RegisterClick(GameAction.BackButton);
        ResetButton.RegisterClick(GameAction.StatsReset);

        BackButton.SetLocalizedText("BackButton");
        ResetButton.SetLocalizedText("ClearStats");
        TitleText.SetLocalizedText("Statistics");
        WonText.SetLocalizedText("Won");
        PlayedText.SetLocalizedText("Played");
        RatioText.SetLocalizedText("WinRate");
        GamesText.SetLocalizedText("Games");
        RoundsText.SetLocalizedText("Rounds");
        DoublesText.SetLocalizedText("Doubles");
        GammonsText.SetLocalizedText("Gammons");
        BackgammonsText.SetLocalizedText("Backgammons");

        // Groups are Won/Played/WinRate, Doubles/Gammons/Backgammons, and Rounds/Games.
        Helpers.SyncTextsSize(WonText, PlayedText, RatioText);
        Helpers.SyncTextsSize(DoublesText, GammonsText, BackgammonsText);
        Helpers.SyncTextsSize(RoundsText, GamesText);
    }

    public void UpdateStats()
    {
        PlayedGamesCountText.text = Settings.GamesPlayed.ToString();
        WonGamesCountText.text = Settings.GamesWins.ToString();
        // Ratios are recomputed from the stored counts each time and are not stored themselves.
        WonGamesRatioText.text = GetPercent(Settings.GamesWins, Settings.GamesPlayed);
        PlayedRoundsCountText.text = Settings.RoundsPlayed.ToString();
        WonRoundsCountText.text = Settings.RoundsWins.ToString();
        WonRoundsRatioText.text = GetPercent(Settings.RoundsWins, Settings.RoundsPlayed);
        DoublesCountText.text = Settings.Doubles.ToString();
        GammonsCountText.text = Settings.Gammons.ToString();
        BackgammonsCountText.text = Settings.Backgammons.ToString();
    }

    public void ResetStats()
    {
        // All seven counters are cleared, then UpdateStats redraws so the screen shows zeros and
        // 0% at once.
        Settings.GamesPlayed = 0;
        Settings.RoundsPlayed = 0;
        Settings.RoundsWins = 0;
        Settings.GamesWins = 0;
        Settings.Doubles = 0;
        Settings.Gammons = 0;
        Settings.Backgammons = 0;
        UpdateStats();
    }

    private string GetPercent(int count, int total)
    {
        var value = 0;
        // A total of zero yields 0% instead of dividing by zero.
        if (total > 0)
        {
            // Integer math truncates: 2 wins of 3 gives 200 / 3 = 66, shown as 66%. The count is
            // multiplied first, since 2 / 3 * 100 would be 0.
            value = count * 100 / total;
        }

        return value + "%";
    }
}
