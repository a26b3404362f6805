using System;

namespace LORVIVIO.Backgammon.GameLogic.Data
{
    /// <summary>
    /// The tutorial's script, read from Resources/Tutorial: what the steps that need more than
    /// their text hold. A step not listed only explains.
    /// </summary>
    [Serializable]
    public class TutorialScript
    {
        public Step[] Steps;

        [Serializable]
        public class Step
        {
            /// <summary>
            /// The TutorialStep's name.
            /// </summary>
            public string Name;

            /// <summary>
            /// What the player is to do with the board's buttons: "Roll", "Move" (a whole turn) or
            /// "Double".
            /// </summary>
            public string Action;

            /// <summary>
            /// Two dice for each roll made during the step, the opponent's too, in turn.
            /// </summary>
            public int[] Dice;

            /// <summary>
            /// The board the step sets, each from its own player's side as in GameModelState.
            /// </summary>
            public int[] Checkers1;
            public int[] Checkers2;
        }
    }
}
