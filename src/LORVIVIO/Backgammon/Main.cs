/*
 * Bootstraps the app from the first scene. Awake publishes the static Instance, loads settings and
 * localization, and builds the game model, the services and both state managers. Start opens the
 * main menu, and Update ticks the libraries and the current state each frame. Every screen reaches
 * shared data through Main.Instance.
 */
using System.IO;
using Dalmelor;
using LORVIVIO.Backgammon.DialogState;
using LORVIVIO.Backgammon.GameLogic;
using LORVIVIO.Backgammon.GameState;
using LORVIVIO.Billing;
using LORVIVIO.Input;
using Salad.Advertising;
using UnityEngine;

namespace LORVIVIO.Backgammon
{
    /// <summary>
    /// The application root, carried by the first scene and kept for the whole run: it owns the
    /// settings, the game model, the state managers and the services, and drives them each frame.
    /// </summary>
    public class Main : MonoBehaviour
    {
        /// <summary>
        /// This is set in Awake and is null before that.
        /// </summary>
        public static Main Instance { get; private set; }

        public AppSettings AppSettings { get; private set; }

        public GameModel GameModel { get; private set; }

        public BackgammonGameStateManager GameStateManager { get; private set; }

        public BackgammonDialogStateManager DialogStateManager { get; private set; }

        public BillingManager BillingManager { get; private set; }

        public GameServicesManager GameServicesManager { get; private set; }

        public InputDialogEndpoint InputDialog { get; private set; }

        private static string SettingsPath
        {
            get { return Path.Combine(Application.persistentDataPath, "settings.xml"); }
        }

        private void Awake()
        {
            Instance = this;
            // The object survives every scene load, which matters because each screen state loads
            // its own scene.
            DontDestroyOnLoad(gameObject);

            // Settings are loaded first, since states read Main.Instance.AppSettings as soon as
            // they are entered.
            AppSettings = AppSettings.Load(SettingsPath);
            LORVIVIOLocalization.Initialize("Localization");
            GameModel = new GameModel();
            GameModel.TrainData = Resources.Load<TextAsset>("TrainData").text;

            BillingManager = new BillingManager();
            GameServicesManager = new GameServicesManager();
            InputDialog = new InputDialogEndpoint();
            AdManager.Instance.Initialize();
            InitializeDalmelor();

            // The dialog manager is built first because the game state manager's constructor takes
            // it.
            DialogStateManager = new BackgammonDialogStateManager();
            GameStateManager = new BackgammonGameStateManager(DialogStateManager);
            gameObject.AddComponent<SaladAudioSource>();
            gameObject.AddComponent<FFTouchEventSystem>();
            FFTouchEventSystem.Init();
        }

        private void Start()
        {
            // Start runs after Awake, so every manager exists before the first scene change.
            GameStateManager.ChangeState(GameStateManager.MainMenuStateInstance);
        }

        private void Update()
        {
            // The libraries tick before the current state, each with the frame's elapsed seconds.
            DalmelorLib.Update(Time.deltaTime);
            AdManager.Instance.Update(Time.deltaTime);
            GameStateManager.Update();
        }

        public void SaveSettings()
        {
            // Writes the whole settings object to settings.xml in the persistent data folder;
            // callers run this after changing settings.
            AppSettings.Save(SettingsPath);
        }

        private void InitializeDalmelor()
        {
            // The main-thread pre-initialization comes before the builder chain. In that chain,
            // the mediation-loaded callback is forwarded to AdManager and the new-session handler
            // does nothing.
            DalmelorLib.PreInitOnMainThread();
            DalmelorInitializer.PrepareForInitialization()
                .SetApplicationKeyGooglePlayServerProduction("backgammon-googleplay")
                .SetApplicationKeyGooglePlayServerDebugAndStaging("backgammon-googleplay-staging")
                .SetLoadAdsBanner()
                .SetLoadAdsPopup()
                .SetLoadAdsPromoGrid()
                .SetHandlerNewSessionStarted(() => { })
                .SetHandlerMediationLoaded(AdManager.Instance.OnAdMediationLoaded)
                .SetSupportedOrientations(false, true)
                .FinishInitialization();
        }
    }
}
