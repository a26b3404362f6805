/*
 * Main menu screen whose Awake, after the base setup, binds each menu button to its own GameAction
 * and localizes the Play, Resume and Review labels. The other buttons get no label text here.
 */
using LORVIVIO.StateManagement;
using LORVIVIO.StateManagement.Controllers;
using LORVIVIO.UI;

namespace LORVIVIO.Backgammon
{
    public class MainMenuUiController : StateControllerUiBehaviour
    {
        public GameActionButton Button_Play;
        public GameActionButton Button_Review;
        public GameActionButton Button_Grid;
        public GameActionButton Button_Resume;
        public GameActionButton Button_Shop;
        public GameActionButton Button_VIP;
        public GameActionButton Button_Settings;
        public GameActionButton Button_Sound;
        public GameActionButton Button_Stats;
        public GameActionButton Button_Help;
        public GameActionButton Button_ProviderSelector;

        protected override void Awake()
        {
            base.Awake();

            // Each button maps to a single action, with no click argument.
            Button_Play.RegisterClick(GameAction.Play);
            Button_Review.RegisterClick(GameAction.Review);
            Button_Grid.RegisterClick(GameAction.Grid);
            Button_Resume.RegisterClick(GameAction.Resume);
            Button_Shop.RegisterClick(GameAction.Shop);
            Button_VIP.RegisterClick(GameAction.VIP);
            Button_Settings.RegisterClick(GameAction.Settings);
            Button_Sound.RegisterClick(GameAction.Sound);
            Button_Stats.RegisterClick(GameAction.Stats);
            Button_Help.RegisterClick(GameAction.Help);

            // The provider selector is wired to ProvidersDebug but hidden at start-up, so it only
            // takes clicks if other code activates it.
            Button_ProviderSelector.RegisterClick(GameAction.ProvidersDebug);
            Button_ProviderSelector.gameObject.SetActive(false);

            Button_Play.SetLocalizedText("StartGame");
            Button_Resume.SetLocalizedText("Resume");
            Button_Review.SetLocalizedText("LeaveReview");
        }
    }
}
