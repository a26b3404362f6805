/*
 * Plain container for one game's target score, AI difficulty, player count and rule switches.
 */
using LORVIVIO.Backgammon.GameLogic.Players;

namespace LORVIVIO.Backgammon
{
    public class GameSettings
    {
        public int ScoreToPlayTo;
        public AIDifficulty Difficulty;
        public int PlayerCount;
        public bool DoublingCube;
        public bool CrawfordRule;
    }
}
