namespace LORVIVIO.Backgammon
{
    /// <summary>
    /// What the setup screen hands to the avatar editor: the player to edit and the match choices
    /// to hand back.
    /// </summary>
    public class CustomizeStateData
    {
        public CustomizeStateData(GameSettings gameSettings, int playerIndex)
        {
            GameSettings = gameSettings;
            PlayerIndex = playerIndex;
        }

        public GameSettings GameSettings { get; private set; }

        public int PlayerIndex { get; private set; }
    }
}
