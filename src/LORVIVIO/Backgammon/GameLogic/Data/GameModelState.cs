using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LORVIVIO.Backgammon.GameLogic.Data {
    /// <summary>
    /// Board, dice and cube of one moment. Each board is counted from its own player's side:
    /// index 25 is the bar, where checkers enter from, 1..24 the points (home board 1..6) and 0
    /// the checkers borne off. A player moves from 24 toward 1.
    /// </summary>
    [DataContract]
    public class GameModelState {
        [DataMember]
        public int[] Checkers1 { get; private set; }

        [DataMember]
        public int[] Checkers2 { get; private set; }

        /// <summary>
        /// 1 or 2.
        /// </summary>
        [DataMember]
        public int CurrentPlayer { get; set; }

        /// <summary>
        /// Dice still to play; GameModel expands a double to four.
        /// </summary>
        [DataMember]
        public List<int> DiceHops { get; set; }

        [DataMember]
        public int DoubleCube { get; set; }

        /// <summary>
        /// The player whose double was taken, so the other player owns the cube; 0 while the cube
        /// is in the middle.
        /// </summary>
        [DataMember]
        public int DoublePlayer { get; set; }

        /// <summary>
        /// The player who dropped a double, 0 = none.
        /// </summary>
        [DataMember]
        public int DroppingPlayer { get; set; }

        public GameModelState() {
            Checkers1 = StartingBoard();
            Checkers2 = StartingBoard();
            CurrentPlayer = 1;
            DiceHops = new List<int>();
            DoubleCube = 1;
        }

        public GameModelState(GameModelState other) {
            Checkers1 = (int[]) other.Checkers1.Clone();
            Checkers2 = (int[]) other.Checkers2.Clone();
            CurrentPlayer = other.CurrentPlayer;
            DiceHops = new List<int>(other.DiceHops);
            DoubleCube = other.DoubleCube;
            DoublePlayer = other.DoublePlayer;
            DroppingPlayer = other.DroppingPlayer;
        }

        private static int[] StartingBoard() {
            var board = new int[26];
            board[24] = 2;
            board[13] = 5;
            board[8] = 3;
            board[6] = 5;
            return board;
        }

        private int[] Board(int player) {
            return player == 1 ? Checkers1 : Checkers2;
        }

        /// <summary>
        /// Converts a point to the other player's numbering; 0 (borne off) and 25 (bar) stay as they
        /// are.
        /// </summary>
        public static int GetOppositePointNumber(int point) {
            return point == 0 || point == 25 ? point : 25 - point;
        }

        /// <summary>
        /// Checkers of player on point, in that player's numbering.
        /// </summary>
        public int GetPoint(int player, int point) {
            return Board(player)[point];
        }

        public int GetCurrentPlayerPoint(int point) {
            return GetPoint(CurrentPlayer, point);
        }

        /// <summary>
        /// Opponent checkers on the current player's point.
        /// </summary>
        public int GetOpponentPoint(int point) {
            return GetPoint(3 - CurrentPlayer, GetOppositePointNumber(point));
        }

        /// <summary>
        /// Pips the player still has to move; a checker on the bar counts 25.
        /// </summary>
        public int CalcPip(int player) {
            var board = Board(player);
            var pips = 0;
            for (var point = 1; point <= 25; point++) {
                pips += point * board[point];
            }
            return pips;
        }

        /// <summary>
        /// With moveForward the checker stands on From. With moveForward false the move is a later
        /// step of a chain judged on the position before the chain (PossibleMoves.GetAvilableMoves),
        /// so the checker is not on From yet: From may be empty, one checker on the bar may be the
        /// mover, and for a bear-off the mover is taken to stand one other die behind From. That is
        /// exact for two different dice and for the second step of a double; a later step of a double
        /// whose mover started further back is refused, never wrongly allowed, and the UI offers it
        /// once the checker has got there.
        /// </summary>
        public bool IsMoveValid(Move move, bool moveForward) {
            if (!DiceHops.Contains(move.DiceUsed) || move.From < 1 || move.From > 25 ||
                    move.To != Math.Max(0, move.From - move.DiceUsed)) {
                return false;
            }

            var own = Board(move.Player);
            if (moveForward) {
                // A checker on the bar must enter before anything else moves.
                if (own[move.From] == 0 || (own[25] > 0 && move.From != 25)) {
                    return false;
                }
            }
            else if (own[25] > 1) {
                return false;
            }

            if (move.To > 0) {
                return Board(3 - move.Player)[GetOppositePointNumber(move.To)] < 2;
            }

            var origin = move.From;
            if (!moveForward) {
                var otherDice = new List<int>(DiceHops);
                otherDice.Remove(move.DiceUsed);
                if (otherDice.Count == 0) {
                    return false;
                }
                origin = move.From + otherDice[0];
            }
            return CanBearOff(own, move.From, move.DiceUsed, origin);
        }

        /// <summary>
        /// Bearing off from point with die, the moving checker being taken from origin: all other
        /// checkers home, and a die above the point only when no checker stands higher.
        /// </summary>
        private static bool CanBearOff(int[] own, int point, int die, int origin) {
            if (own[origin] == 0) {
                return false;
            }

            var outside = 0;
            for (var p = 7; p <= 25; p++) {
                outside += own[p];
            }
            if (origin > 6) {
                outside--;
            }
            if (outside > 0) {
                return false;
            }

            if (die == point) {
                return true;
            }
            for (var p = point + 1; p <= 6; p++) {
                if (own[p] - (p == origin ? 1 : 0) > 0) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Moves the checker and uses up the die. A single opponent checker on the target goes to its
        /// bar, and the move is marked IsHit.
        /// </summary>
        public void ApplyMove(Move move) {
            var own = Board(move.Player);
            own[move.From]--;
            own[move.To]++;

            if (move.To > 0) {
                var opponent = Board(3 - move.Player);
                var point = GetOppositePointNumber(move.To);
                if (opponent[point] == 1) {
                    opponent[point] = 0;
                    opponent[25]++;
                    move.IsHit = true;
                }
            }

            DiceHops.Remove(move.DiceUsed);
        }

        /// <summary>
        /// The turn is over when no die is left or none can be played.
        /// </summary>
        public bool IsCurrentTurnComplete() {
            return DiceHops.Count == 0 || PossibleMoves.GetSingleMoves(this).Count == 0;
        }

        /// <summary>
        /// Passes the turn; unplayed dice are dropped.
        /// </summary>
        public void SwitchPlayers() {
            CurrentPlayer = 3 - CurrentPlayer;
            DiceHops.Clear();
        }

        /// <summary>
        /// The cube may be offered from the middle or by its owner, up to 16.
        /// </summary>
        public bool CanDouble(int player) {
            return DoublePlayer != player && DoubleCube < 16;
        }

        /// <summary>
        /// 0 = none. A drop hands the round to the other player.
        /// </summary>
        public int GetWinner() {
            if (DroppingPlayer != 0) {
                return 3 - DroppingPlayer;
            }
            if (Checkers1[0] == 15) {
                return 1;
            }
            if (Checkers2[0] == 15) {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// The winner bore off all fifteen while the loser bore off none; a dropped double is never
        /// a gammon.
        /// </summary>
        public bool IsGammon() {
            var winner = GetWinner();
            return winner != 0 && DroppingPlayer == 0 && Board(3 - winner)[0] == 0;
        }

        /// <summary>
        /// A gammon where the loser still has a checker on the bar or in the winner's home board
        /// (the loser's points 19..24).
        /// </summary>
        public bool IsBackgammon() {
            if (!IsGammon()) {
                return false;
            }
            var loser = Board(3 - GetWinner());
            for (var p = 19; p <= 25; p++) {
                if (loser[p] > 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Value equality over boards, player, dice and cube, since PossibleMoves keys a Dictionary by
        /// state.
        /// </summary>
        public override bool Equals(object obj) {
            var other = obj as GameModelState;
            return other != null && Checkers1.SequenceEqual(other.Checkers1) && Checkers2.SequenceEqual(other.Checkers2) &&
                   CurrentPlayer == other.CurrentPlayer && DiceHops.SequenceEqual(other.DiceHops) &&
                   DoubleCube == other.DoubleCube && DoublePlayer == other.DoublePlayer &&
                   DroppingPlayer == other.DroppingPlayer;
        }

        public override int GetHashCode() {
            unchecked {
                var hash = CurrentPlayer;
                foreach (var value in Checkers1.Concat(Checkers2).Concat(DiceHops)) {
                    hash = hash * 31 + value;
                }
                return ((hash * 31 + DoubleCube) * 31 + DoublePlayer) * 31 + DroppingPlayer;
            }
        }
    }
}
