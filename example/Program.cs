// The host's part, which Unity plays on a phone: the first scene carries Main, the main menu's
// scene holds its controllers and buttons, and the engine runs the frame loop. The game logs to
// the console. Runs five seconds of frames, then ends.
using DalmelorServer;
using LORVIVIO.Backgammon;
using LORVIVIO.UI;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Host.Scenes["MainMenu"] = BuildMainMenu;

        // The ad server stand-in, with one promotion, and the setting that points the game at it.
        using (var adServer = new AdServer())
        {
            adServer.MediationJson = "{\"interstitial\":{\"providers\":[]}}";
            adServer.Promos.Add(new AdServer.Promo
            {
                Id = 1, MarketId = "com.example.chess", GridImage = AdServer.Png(256, 256), LandscapeImage = AdServer.Png(1040, 630),
                LandscapeButton = "{\"rect\":[700,500,300,100],\"textColor\":\"fff\",\"buttonColor1\":\"393\"}",
            });
            System.Environment.SetEnvironmentVariable("DALMELOR_SERVER_URL", adServer.Url);

            new GameObject("Main").AddComponent<LORVIVIO.Backgammon.Main>();
            for (int frame = 0; frame < 300; frame++)
            {
                Host.Frame();
                System.Threading.Thread.Sleep(16);
            }
        }

        Debug.Log("Current screen: " + LORVIVIO.Backgammon.Main.Instance.GameStateManager.CurrentState.Tag);
        return 0;
    }

    private static void BuildMainMenu()
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<MainMenuStateController>();
        var ui = canvas.AddComponent<MainMenuUiController>();
        ui.Button_Play = Button(canvas, "Play");
        ui.Button_Review = Button(canvas, "Review");
        ui.Button_Grid = Button(canvas, "Grid");
        ui.Button_Resume = Button(canvas, "Resume");
        ui.Button_Shop = Button(canvas, "Shop");
        ui.Button_VIP = Button(canvas, "VIP");
        ui.Button_Settings = Button(canvas, "Settings");
        ui.Button_Sound = Button(canvas, "Sound");
        ui.Button_Stats = Button(canvas, "Stats");
        ui.Button_Help = Button(canvas, "Help");
        ui.Button_ProviderSelector = Button(canvas, "ProviderSelector");
    }

    private static GameActionButton Button(GameObject parent, string name)
    {
        var button = new GameObject(name);
        button.transform.SetParent(parent.transform);
        new GameObject("Label").transform.SetParent(button.transform);
        button.transform.GetChild(0).gameObject.AddComponent<UnityEngine.UI.Text>();
        return button.AddComponent<GameActionButton>();
    }
}
