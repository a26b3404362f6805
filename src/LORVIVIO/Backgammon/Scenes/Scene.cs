namespace LORVIVIO.Backgammon.Scenes
{
    /// <summary>
    /// The scene of each game state; a state's Tag and level name are its value's name.
    /// </summary>
    public enum Scene
    {
        MainMenu,
        GameSetup,
        Customize,
        Gameplay,
        GameOver,
        Settings,
        Stats,
        Shop
    }
}
