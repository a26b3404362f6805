/*
 * Runs one backgammon match as a state machine: DoNext dispatches on modelState to a handler that
 * changes gameState, chooses the next ModelState and returns whether it advanced. NewGame reads
 * match options from the app settings and builds the optional AI. NewRound resets the board, the
 * Crawford flags and the undo history. A turn goes DiceRoll, then a WaitForMove/AnimateMove pair
 * per checker move, then SwitchToNextPlayer, with the doubling states branching off before the
 * roll. AI turns are played inline by feeding its move chain through doWaitForMove. EndGame scores
 * a finished round through CalcRoundState and ends the match once a score reaches ScoreToPlayTo.
 */
using System;
using System.Collections.Generic;
using LORVIVIO.Backgammon.GameLogic.Data;
using LORVIVIO.Backgammon.GameLogic.Players;
using UnityEngine;
using Random = System.Random;
using Salad.Advertising;

namespace LORVIVIO.Backgammon.GameLogic
{
    public class GameModel
    {
        /// <summary>
        /// The alias makes this System.Random, not UnityEngine's Random. Next(6) + 1 gives a die
        /// face from 1 to 6.
        /// </summary>
        private Random rand = new Random();
        public bool GameInProgress;
        public bool GameOver;
        public GameModelState gameState;
        public ModelState modelState;
        /// <summary>
        /// -1 means two human players and no AI; CreateAI sets 2 for single-player games. Stat
        /// checks below reuse one test: in an AI game they count the non-AI player, otherwise they
        /// count player 1.
        /// </summary>
        public int aiPlayerIndex = -1;
        public int ScoreToPlayTo;
        public bool DoublingCube;
        public bool CrawfordRule;
        public GameScore GameScore;
        /// <summary>
        /// Refilled after each roll with the rolled values, holding four entries on doubles, and
        /// kept apart from gameState.DiceHops.
        /// </summary>
        public List<int> CurrentDices = new List<int>();
        public AIPlayer ai;
        public AIDifficulty aiDifficulty;
        public int PlayerCount;
        public TimeSpan RoundTime = TimeSpan.Zero;
        public int RoundMoves;
        /// <summary>
        /// Holds a snapshot taken before each applied move, for Undo. It is replaced every round
        /// and cleared on every roll, so undo never reaches past the current roll.
        /// </summary>
        public Stack<GameModelState> history = new Stack<GameModelState>();
        private float timeSinceLastAd;
        private bool canPlayAds;
        private const float REPEAT_AD_TIMER = 300f;

        public TutorialStep CurrentFlow;
        public bool TutorialPaused;
        public string TrainData;

        /// <summary>
        /// Shortcut to the shared app settings that hold pending moves, the rolling flag and the
        /// lifetime counters.
        /// </summary>
        private AppSettings Settings {
            get {
                return Main.Instance.AppSettings;
            }
        }

        public virtual void NewGame() {
            // PendingMoves is reset so that moves queued from a previous game are dropped.
            Settings.PendingMoves = new List<MoveState>();
            Settings.Rolling = false;

            GameInProgress = true;
            GameOver = false;
            gameState = new GameModelState();
            modelState = ModelState.InitialRoll;
            GameScore = new GameScore();
            if (!Main.Instance.AppSettings.PlayingTutorial) {
                Main.Instance.AppSettings.GamesPlayed++;
            }
            ScoreToPlayTo = Main.Instance.AppSettings.ScoreToPlayTo;
            // The cube is only enabled for matches longer than one point. The Crawford rule is
            // only enabled together with the cube setting.
            DoublingCube = Main.Instance.AppSettings.ScoreToPlayTo > 1 && Main.Instance.AppSettings.DoublingCube;
            CrawfordRule = Main.Instance.AppSettings.DoublingCube && Main.Instance.AppSettings.CrawfordRule;
            aiDifficulty = Main.Instance.AppSettings.Difficulty;
            PlayerCount = Main.Instance.AppSettings.PlayerCount;
            // The AI must exist before the first DoNext, because doDisplayWhoFirst may ask it for
            // moves.
            CreateAI();
            NewRound();
        }

        public virtual void NewRound() {
            if (!Main.Instance.AppSettings.PlayingTutorial) {
                Main.Instance.AppSettings.RoundsPlayed++;
            }

            gameState = new GameModelState();
            modelState = ModelState.InitialRoll;

            GameInProgress = true;
            GameOver = false;

            GameScore.IsCrawfordRound = false;
            // A round is Crawford when either player is exactly one point short of the match
            // target, and only once per match. For example, playing to 5 at 4–2 gives 5 − 4 = 1,
            // so the round is Crawford, and later rounds are not.
            if (CrawfordRule && !GameScore.IsCrawfordRoundWasAlready)
            {
                if (ScoreToPlayTo - GameScore.FirstPlayerScore == 1 || ScoreToPlayTo - GameScore.SecondPlayerScore == 1)
                {
                    GameScore.IsCrawfordRound = true;
                    GameScore.IsCrawfordRoundWasAlready = true;
                }
            }

            GameScore.NewRound();
            // A fresh stack means Undo cannot restore a board from an earlier round.
            history = new Stack<GameModelState>();

            RoundMoves = 0;
            RoundTime = TimeSpan.Zero;
        }

        public virtual void EndGame() {
            // The round is scored first, so the match-end test below sees this round's points.
            CalcRoundState();

            var winner = gameState.GetWinner();
            // This counts a human win: in an AI game the winner is not the AI, and in a two-player
            // game it is player 1.
            if (aiPlayerIndex != -1 && winner != aiPlayerIndex || aiPlayerIndex == -1 && winner == 1) {
                Main.Instance.AppSettings.RoundsWins++;
            }

            // The match ends when either score reaches the target. An interstitial ad is shown
            // unless ads were removed.
            if (GameScore.FirstPlayerScore >= ScoreToPlayTo || GameScore.SecondPlayerScore >= ScoreToPlayTo) {
                if (!Products.AdsRemoved)
                {
                    AdManager.Instance.InterstitialAdController.ShowInterstitial(0, null, null);
                }
                GameOver = true;
                GameInProgress = false;
                if (aiPlayerIndex != -1 && winner != aiPlayerIndex || aiPlayerIndex == -1 && winner == 1)
                {
                    Main.Instance.AppSettings.GamesWins++;
                }
            }
        }

        // игра состоит из бросков и ходов. для каждого состояния модели есть свои действия.
        // цикл нажатий кнопок и анимаций будет получаться в рабочую последовательность с помощью этого метода.
        // сначала после броска. а дальше последовательно происходит перебор состояний модели и действий
        // если точно знаем что хотим сделать, то передаем нужные параметры и возвращаем true.
        // если из статуса всё равно нельзя перейти в другой. то возвращаем false.
        public bool DoNext(Move move = null, bool doublePropose = false, bool confirmDouble = false, bool takeDouble = false) {
            Debug.Log("GameModel.DoNext " + modelState);
            // Each handler sets modelState itself. An argument only matters to the state that
            // reads it: move for WaitForMove, doublePropose for DiceRoll, confirmDouble for
            // ConfirmDouble and takeDouble for TakeOrDrop. Any other state returns false.
            switch (modelState) {
                case ModelState.InitialRoll:
                    return doInitialRoll();
                case ModelState.DisplayWhoFirst:
                    return doDisplayWhoFirst();
                case ModelState.WaitForMove:
                    return doWaitForMove(move);
                case ModelState.AnimateMove:
                    return doAnimateMove();
                case ModelState.SwitchToNextPlayer:
                    return doSwitchToNextPlayer();
                case ModelState.DiceRoll:
                    return doDiceRoll(doublePropose);
                case ModelState.RoundComplete:
                    return doRoundComplete();
                case ModelState.ConfirmDouble:
                    return doConfirmDouble(confirmDouble);
                case ModelState.TakeOrDrop:
                    return doTakeOrDrop(takeDouble);
                case ModelState.GammonCelebration:
                    return doGammonCelebration();
                case ModelState.BackgammonCelebration:
                    return doBackgammonCelebration();
                case ModelState.AnimateDouble:
                    return doAnimateDouble();
                case ModelState.AiTakeDouble:
                    return doAiTakeDouble();
                case ModelState.AiDropDouble:
                    return doAiDropDouble();
                case ModelState.LastMoveDelay:
                    return doLastMoveDelay();
                default:
                    return false;
            }
        }

        #region modelState function implementation

        // бросок игральными кубиками в начале игры
        public bool doInitialRoll() {
            // stop when matching dice found
            gameState.DiceHops.Clear();
            // rand.Next(Int32) is max exclusive, so we have to +1
            gameState.DiceHops.Add(rand.Next(6) + 1);
            gameState.DiceHops.Add(rand.Next(6) + 1);
            CurrentDices.Clear();
            CurrentDices.AddRange(gameState.DiceHops);
            // On a tie, modelState stays InitialRoll and false is returned, so the next DoNext
            // rolls again.
            if (gameState.DiceHops[0] == gameState.DiceHops[1]) {
                // next dice roll
                return false;
            }
            // The player whose die is higher starts. The two dice stay in DiceHops as that
            // player's first roll, so there is no extra roll.
            if (gameState.DiceHops[0] > gameState.DiceHops[1]) {
                gameState.CurrentPlayer = 1;
            } else {
                gameState.CurrentPlayer = 2;
            }
            // Clears the cube owner at the start of the round.
            if (DoublingCube) {
                gameState.DoublePlayer = 0;
            }
            modelState = ModelState.DisplayWhoFirst;
            return true;
        }

        // следующий статус после броска
        public bool doDisplayWhoFirst() {
            // If the AI opens, its whole move chain is applied at once. Each move goes through
            // doWaitForMove, which leaves modelState at AnimateMove.
            if (IsAiTurn) {
                // process AI turn
                var valid = ai.GetMoveChain(gameState);
                foreach (var m in valid) {
                    doWaitForMove(m);
                }
            }
            else {
                // okay wait for human turn
                modelState = ModelState.WaitForMove;
            }

            return true;
        }

        // вызывается при нажатии кнопки хода 
        public bool doWaitForMove(Move move) {
            // MoveState is built before ApplyMove, so it records the board as it was before this
            // move. The history snapshot taken next is what Undo restores.
            Settings.PendingMoves.Add(new MoveState(gameState, move));
            history.Push(new GameModelState(gameState));
            modelState = ModelState.AnimateMove;
            gameState.ApplyMove(move);
            return true;
        }

        // проверяется бэкгаммон, гэммон, конец хода
        public bool doAnimateMove() {
            // Winning is checked before turn completion. Backgammon is tested before gammon, so a
            // win that passes both checks celebrates as backgammon. Celebration states defer
            // EndGame to the next DoNext.
            if (gameState.GetWinner() != 0) {
                if (gameState.IsBackgammon()) {
                    modelState = ModelState.BackgammonCelebration;
                    return true;
                }
                if (gameState.IsGammon()) {
                    modelState = ModelState.GammonCelebration;
                    return true;
                }

                modelState = ModelState.RoundComplete;
                EndGame();
                return true;
            }

            // When the turn is over, the code either pauses in a display state or switches players
            // at once. If the turn is not over, the same player waits for another move.
            if (gameState.IsCurrentTurnComplete()) {
                // In an AI game, after the human's last move, the code goes through LastMoveDelay
                // before switching.
                if (aiPlayerIndex > 0 && gameState.CurrentPlayer != aiPlayerIndex) {
                    // ждем наш ход чтобы была небольшая задержка
                    modelState = ModelState.LastMoveDelay;
                    return true;
                }
                else if (gameState.DiceHops.Count > 0) {
                    // оставляем наш ход чтобы была небольшая задержка и пользователь увидел
                    // что это последний ход и он пока не может начать своё действие
                    modelState = ModelState.SwitchToNextPlayer;
                    return true;
                }
                // If no dice remain, the turn passes immediately.
                return doSwitchToNextPlayer();
            }
            modelState = ModelState.WaitForMove;
            return true;
        }

        /// <summary>
        /// Does the same as the turn-complete branch of doAnimateMove: it pauses in
        /// SwitchToNextPlayer while dice remain, and otherwise switches now.
        /// </summary>
        public bool doLastMoveDelay() {
            if (gameState.DiceHops.Count > 0) {
                // оставляем наш ход чтобы была небольшая задержка и пользователь увидел
                // что это последний ход и он пока не может начать своё действие
                modelState = ModelState.SwitchToNextPlayer;
                return true;
            }
            return doSwitchToNextPlayer();
        }

        // меняется очередность. 
        // для ИИ предолагаем дабл
        // для человека предлагаем бросить игральные кубики
        public virtual bool doSwitchToNextPlayer() {
            gameState.SwitchPlayers();
            // Counts turn changes, not single checker moves.
            RoundMoves++;

            if (IsAiTurn) {
                // The AI may offer a double only if the cube is enabled, the round is not
                // Crawford, CanDouble allows the current player and the AI's own evaluation
                // agrees. Otherwise it rolls.
                if (DoublingCube && !GameScore.IsCrawfordRound && gameState.CanDouble(gameState.CurrentPlayer) && ai.ShouldProposeDoubling(gameState, GameScore)) {
                    AiProposeDoubling();
                    modelState = ModelState.TakeOrDrop;
                    return true;
                }

                modelState = ModelState.DiceRoll;
                // ии бросает кости сам себе потому что он управляет игрой и сам в своём уме
                AiRoll();
                return true;
            }

            // A human player waits in DiceRoll until DoNext is called, with doublePropose set if
            // they want to offer the cube.
            modelState = ModelState.DiceRoll;
            return true;
        }

        // если игроку пришло предложение дабла, то предупреждаем что задублируем его в конце
        // бросок игальных костей
        public bool doDiceRoll(bool doublePropose) {
            // Offering a double skips the roll; the roll resumes in DiceRoll if the offer is
            // withdrawn at ConfirmDouble.
            if (doublePropose) {
                modelState = ModelState.ConfirmDouble;
                return true;
            }

            CurrentDices.Clear();
            gameState.DiceHops.Clear();

            gameState.DiceHops.Add(rand.Next(6) + 1);
            gameState.DiceHops.Add(rand.Next(6) + 1);

            // This roll adjustment only applies in a game against TDPlayer2. BestOfTwo always
            // applies to the human, and BestOfOnePointFive applies to the human on half the rolls
            // (rand.Next(2) == 0).
            if (Experiments.RollAdjustmentExperiment == Experiments.RollAdjustment.BestOfTwoForPlayer || (Experiments.RollAdjustmentExperiment == Experiments.RollAdjustment.BestOfOnePointFiveForPlayer && rand.Next(2) == 0)) {
                if (aiPlayerIndex != -1 && ai is TDPlayer2 && gameState.CurrentPlayer != aiPlayerIndex) {
                    // человек ход
                    if (gameState.DiceHops[0] != gameState.DiceHops[1]) {
                        double maxChanceToWin1 = (ai as TDPlayer2).getOpponentMaxChanceToWin(gameState);
                        // Only a non-double human roll is rerolled. A reroll of doubles is
                        // expanded to four dice for scoring. The original roll is restored only if
                        // it scored strictly higher on getOpponentMaxChanceToWin, so a tie keeps
                        // the reroll.
                        List<int> saveHops = gameState.DiceHops;
                        gameState.DiceHops = new List<int>();
                        gameState.DiceHops.Add(rand.Next(6) + 1);
                        gameState.DiceHops.Add(rand.Next(6) + 1);
                        if (gameState.DiceHops[0] == gameState.DiceHops[1]) {
                            gameState.DiceHops.Add(gameState.DiceHops[0]);
                            gameState.DiceHops.Add(gameState.DiceHops[0]);
                        }
                        double maxChanceToWin2 = (ai as TDPlayer2).getOpponentMaxChanceToWin(gameState);
                        if (maxChanceToWin1 > maxChanceToWin2) {
                            gameState.DiceHops = saveHops;
                        }
                        // Cuts a kept double reroll back to two dice, because the doubles
                        // expansion below adds the extra two again.
                        if (gameState.DiceHops.Count > 2) {
                            gameState.DiceHops.RemoveRange(2, gameState.DiceHops.Count - 2);
                        }
                    }
                }
            } else if (Experiments.RollAdjustmentExperiment == Experiments.RollAdjustment.WorstOfTwoForAI) {
                // Only an AI doubles roll is rerolled. The original doubles are kept only when the
                // reroll is a higher doubles. For example, 3-3 rerolled to 5-5 keeps 3-3, while
                // 3-3 rerolled to 2-4 becomes 2-4.
                if (aiPlayerIndex != -1 && ai is TDPlayer2 && gameState.CurrentPlayer == aiPlayerIndex) {
                    // ии ход
                    if (gameState.DiceHops[0] == gameState.DiceHops[1]) {
                        List<int> saveHops = gameState.DiceHops;
                        gameState.DiceHops = new List<int>();
                        gameState.DiceHops.Add(rand.Next(6) + 1);
                        gameState.DiceHops.Add(rand.Next(6) + 1);
                        if (gameState.DiceHops[0] == gameState.DiceHops[1] && gameState.DiceHops[0] > saveHops[0]) {
                            gameState.DiceHops = saveHops;
                        }
                    }
                }
            }

            // Adds the two faces to the roller's pip total. Doubles add 2 × face more below, so
            // 4-4 counts 16.
            if (gameState.CurrentPlayer == 1) {
                GameScore.CurrentRoundStats.FirstPlayerTotalDice += gameState.DiceHops[0] + gameState.DiceHops[1];
            }
            else {
                GameScore.CurrentRoundStats.SecondPlayerTotalDice += gameState.DiceHops[0] + gameState.DiceHops[1];
            }
            // A double is played four times, so its value is appended twice more.
            if (gameState.DiceHops[0] == gameState.DiceHops[1]) {
                gameState.DiceHops.Add(gameState.DiceHops[0]);
                gameState.DiceHops.Add(gameState.DiceHops[0]);

                if (gameState.CurrentPlayer == 1) {
                    GameScore.CurrentRoundStats.FirstPlayerTotalDice += gameState.DiceHops[0] * 2;
                    GameScore.CurrentRoundStats.FirstPlayerDouble++;
                }
                else {
                    GameScore.CurrentRoundStats.SecondPlayerTotalDice += gameState.DiceHops[0] * 2;
                    GameScore.CurrentRoundStats.SecondPlayerDouble++;
                }
                // Only a human's doubles count toward the lifetime Doubles counter, and never
                // during the tutorial.
                if (aiPlayerIndex != -1 && gameState.CurrentPlayer != aiPlayerIndex || aiPlayerIndex == -1 && gameState.CurrentPlayer == 1) {
                    if (!Main.Instance.AppSettings.PlayingTutorial) {
                        Main.Instance.AppSettings.Doubles++;
                    }
                }
            }

            CurrentDices.AddRange(gameState.DiceHops);

            // Undo cannot step back across a roll.
            history.Clear();

            // Doubles pass through AnimateDouble, which then makes the same checks as the code
            // below.
            if (gameState.DiceHops[0] == gameState.DiceHops[1]) {
                modelState = ModelState.AnimateDouble;
                return true;
            }

            // If the rolled dice allow no move, the turn passes without waiting.
            if (gameState.IsCurrentTurnComplete()) {
                modelState = ModelState.SwitchToNextPlayer;
                return true;
            }
            // The AI's chain is applied at once; each doWaitForMove leaves modelState at
            // AnimateMove.
            if (IsAiTurn) {
                var valid = ai.GetMoveChain(gameState);
                foreach (var m in valid) {
                    doWaitForMove(m);
                }
                
                return true;
            }

            modelState = ModelState.WaitForMove;
            return true;
        }

        /// <summary>
        /// Continues after the doubles display, with the same branching as the end of doDiceRoll.
        /// </summary>
        public bool doAnimateDouble() {
            if (gameState.IsCurrentTurnComplete()) {
                modelState = ModelState.SwitchToNextPlayer;
                return true;
            }

            if (IsAiTurn) {
                var valid = ai.GetMoveChain(gameState);
                foreach (var m in valid) {
                    doWaitForMove(m);
                }

                return true;
            }

            modelState = ModelState.WaitForMove;
            return true;
        }

        /// <summary>
        /// RoundComplete is terminal for DoNext. Only NewRound or NewGame sets modelState again.
        /// </summary>
        public bool doRoundComplete() {
            return false;
        }

        // подтверждение дабла. если да то предлагаем его принять
        public bool doConfirmDouble(bool confirmDouble) {
            if (confirmDouble) {
                // Players are numbered 1 and 2, so 3 − CurrentPlayer is the opponent. When the
                // opponent is the AI, it answers the offer itself.
                if (aiPlayerIndex == 3 - gameState.CurrentPlayer) {
                    if (ai.ShouldTakeDoubling(gameState, GameScore)) {
                        modelState = ModelState.AiTakeDouble;
                        return true;
                    }

                    modelState = ModelState.AiDropDouble;
                    return true;
                }

                modelState = ModelState.TakeOrDrop;
                return true;
            }

            // A withdrawn offer goes back to DiceRoll, and the normal roll follows on the next
            // DoNext.
            modelState = ModelState.DiceRoll;
            return true;
        }

        // либо принять либо дропнуть.
        // если принять это умножит дабл куб на 2 и сообщает кто кинул.
        // для человека кидаем кости тут же, для ИИ прерываем и сам кидает.
        // если дропнуть нужно закончить раунд.
        public bool doTakeOrDrop(bool takeDouble) {
            if (!takeDouble) {
                // The opponent of the player who offered refuses. CalcRoundState then scores the
                // current cube value for the offering player.
                gameState.DroppingPlayer = 3 - gameState.CurrentPlayer;
                modelState = ModelState.RoundComplete;
                EndGame();
                return true;
            }

            // The cube doubles and is capped at 16 (1→2→4→8→16, then it stays at 16). The offering
            // player is recorded as DoublePlayer.
            gameState.DoubleCube = Mathf.Min(16, gameState.DoubleCube * 2);
            gameState.DoublePlayer = gameState.CurrentPlayer;
            
            // IsAiTurn refers to the player who offered. After a human accepts the AI's offer, the
            // AI rolls through the hook.
            if (IsAiTurn) {
                modelState = ModelState.DiceRoll;
                AiRoll();
                return true;
            }

            modelState = ModelState.DiceRoll;
            return true;
                
        }

        public bool doGammonCelebration() {
            modelState = ModelState.RoundComplete;
            EndGame();
            return true;
        }

        public bool doBackgammonCelebration() {
            modelState = ModelState.RoundComplete;
            EndGame();
            return true;
        }

        public bool doAiTakeDouble() {
            // modelState is set to TakeOrDrop first so the nested DoNext runs doTakeOrDrop, and
            // the acceptance is applied within this same call.
            modelState = ModelState.TakeOrDrop;
            // here is a bit of a cheat. the control flow needs to be changed
            // around but that is a pain to do while simultaneously working
            // on the balance
            return this.DoNext(takeDouble: true);
        }

        public bool doAiDropDouble() {
            // DoNext with default arguments passes takeDouble as false, which takes the drop path
            // and ends the round.
            modelState = ModelState.TakeOrDrop;
            return this.DoNext();
        }

        #endregion

        // подводим счет раунда
        public void CalcRoundState() {
            // No points are given while nobody has won.
            var winner = gameState.GetWinner();
            if (winner == 0) { return; }

            var pos = 1; // обычно очков всего одно
            
            // если кто-то дропнул то все остальные условия не имеют значения. счет загоняется в начало куба. 
            if (gameState.DroppingPlayer != 0) {
                // After a drop, only the cube value is scored and gammon or backgammon is ignored.
                pos = gameState.DoubleCube;
            }
            else {
                // бэкгаммон это удвоенный гэммон
                if (gameState.IsBackgammon())
                {
                    if (aiPlayerIndex != -1 && winner != aiPlayerIndex || aiPlayerIndex == -1 && winner == 1)
                    {
                        Main.Instance.AppSettings.Backgammons++;
                    }
                    // Backgammon scores 3 and gammon scores 2, and the lifetime counters count
                    // only human wins.
                    pos = 3;
                }
                // гэммон это просто очки при полном отсутствии шашек на доске
                else if (gameState.IsGammon())
                {
                    if (aiPlayerIndex != -1 && winner != aiPlayerIndex || aiPlayerIndex == -1 && winner == 1)
                    {
                        Main.Instance.AppSettings.Gammons++;
                    }
                    pos = 2;
                }

                // The base points are multiplied by the cube; for example, a gammon with the cube
                // at 4 scores 2 × 4 = 8.
                pos *= gameState.DoubleCube; // cube balance
            }

            // The round's points are both stored as the round score and added to the match score.
            if (winner == 1) {
                GameScore.FirstPlayerCurrentRoundScore = pos;
                GameScore.FirstPlayerRoundsWin++;
                GameScore.FirstPlayerScore += pos;
            } else {
                GameScore.SecondPlayerCurrentRoundScore = pos;
                GameScore.SecondPlayerRoundsWin++;
                GameScore.SecondPlayerScore += pos;
            }
        }

        // является ли это ходом Ai
        public bool IsAiTurn {
            // This is false in two-player games because ai is null.
            get { return ai != null && gameState.CurrentPlayer == aiPlayerIndex; }
        }

        // бросок выполняет Ai
        public virtual void AiRoll() { }

        // ход Ai
        public virtual void AiMove(List<Move> move) { }

        // Ai предлагает дабл
        public virtual void AiProposeDoubling() { }

        /// <summary>
        /// Single-player games always make player 2 a TDPlayer2 whose network is built from
        /// TrainData.
        /// </summary>
        private void CreateAI() {
            if (PlayerCount == 1)
            {
                ai = new TDPlayer2("TD AI", 2, new NeuralNetwork(TrainData)) { Difficulty = aiDifficulty };
                aiPlayerIndex = 2;
            }
            else {
                ai = null;
                aiPlayerIndex = -1;
            }
        }

        /// <summary>
        /// Restores the board from before the last applied move. Stack.Pop throws
        /// InvalidOperationException on an empty stack, and the stack is cleared on every roll.
        /// PendingMoves is cleared as well.
        /// </summary>
        public virtual void Undo() {
            gameState = history.Pop();
            modelState = ModelState.WaitForMove;
            Settings.PendingMoves.Clear();
        }

        #region save load

        public virtual void LoadSettings(SavedGameState state) {
            GameInProgress = state.GameInProgress;
            GameOver = state.GameOver;
            gameState = state.gameState;
            modelState = state.modelState;
            ScoreToPlayTo = state.ScoreToPlayTo;
            DoublingCube = state.DoublingCube;
            CrawfordRule = state.CrawfordRule;
            GameScore = state.GameScore;
            aiDifficulty = state.aiDifficulty;
            aiPlayerIndex = state.aiPlayerIndex;
            CurrentDices = state.CurrentDices;
            PlayerCount = state.PlayerCount;
            history = state.history;
            RoundTime = state.RoundTime;
            RoundMoves = state.RoundMoves;

            // The AI is rebuilt rather than restored. CreateAI derives aiPlayerIndex again from
            // the restored PlayerCount, overwriting the loaded value.
            CreateAI();
        }

        /// <summary>
        /// Writes the same fields that LoadSettings reads. TrainData, the tutorial fields and the
        /// AI object are not saved.
        /// </summary>
        public virtual void SaveSettings(SavedGameState state) {
            state.GameInProgress = GameInProgress;
            state.GameOver = GameOver;
            state.gameState = gameState;
            state.modelState = modelState;
            state.ScoreToPlayTo = ScoreToPlayTo;
            state.DoublingCube = DoublingCube;
            state.CrawfordRule = CrawfordRule;
            state.GameScore = GameScore;
            state.aiDifficulty = aiDifficulty;
            state.aiPlayerIndex = aiPlayerIndex;
            state.CurrentDices = CurrentDices;
            state.PlayerCount = PlayerCount;
            state.history = history;
            state.RoundTime = RoundTime;
            state.RoundMoves = RoundMoves;
        }
        #endregion
    }
}
