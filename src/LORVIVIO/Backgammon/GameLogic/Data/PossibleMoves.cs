using System;
using System.Collections.Generic;
using System.Linq;

namespace LORVIVIO.Backgammon.GameLogic.Data {
    /// <summary>
    /// Move generation for the current player: single moves, complete move chains for the search,
    /// and per-checker chains for the board UI. Point 25 is where the current player's checkers
    /// enter from, and To 0 means bearing off.
    /// </summary>
    public class PossibleMoves {
        /// <summary>
        /// Two chains count as equal when they start on the same point and end on the same point;
        /// the steps in between are ignored. Both lists must be non-empty, or indexing [0] throws.
        /// </summary>
        public class MoveComparer : IEqualityComparer<List<Move>> {
            public bool Equals(List<Move> x, List<Move> y) {
                return x[0].From == y[0].From && x[x.Count - 1].To == y[y.Count - 1].To;
            }

            /// <summary>
            /// Built from the same first From and last To as Equals, so equal chains hash alike.
            /// For example, 13→10→5 and 13→8→5 both hash "13-5".
            /// </summary>
            public int GetHashCode(List<Move> obj) {
                return (obj[0].From + "-" + obj[obj.Count - 1].To).GetHashCode();
            }
        }

        /// <summary>
        /// While any checker sits on 25, only entering moves are returned, and the list may be
        /// empty. The same move is added once per matching die, so doubles can list it four times.
        /// </summary>
        public static List<Move> GetSingleMoves(GameModelState state) {
            var currentMoves = new List<Move>();

            if (state.GetPoint(state.CurrentPlayer, 25) > 0) {
                foreach (var hop in state.DiceHops) {
                    // Entering with hop h lands on 25 - h. For example, hop 3 lands on 22.
                    var move = new Move(state.CurrentPlayer, 25, (24 - hop) + 1, hop);
                    if (state.IsMoveValid(move, true)) {
                        currentMoves.Add(move);
                    }
                }

                return currentMoves;
            }

            for (var i = 1; i <= 24; i++) {
                if (state.GetPoint(state.CurrentPlayer, i) > 0) {
                    foreach (var hop in state.DiceHops) {
                        // The target is clamped at 0, so overshooting a bear-off still yields a
                        // move. For example, from 2 with a 5 the move is 2→0 with die 5.
                        // IsMoveValid decides whether that is allowed.
                        var move = new Move(state.CurrentPlayer, i, Math.Max(0, i - hop), hop);
                        if (state.IsMoveValid(move, true)) {
                            currentMoves.Add(move);
                        }
                    }
                }
            }

            return currentMoves;
        }

        // Генерирует все возможные варианты конечных состояний (где нельзя сделать ходы) и записывает в result
        public static void GetAllPossibleChains(GameModelState state, List<Move> currentChain,
                ref Dictionary<GameModelState, List<Move>> result) {
            // Recursion depth is bounded by the dice left, at most four. Results are keyed by
            // final state, so chains reaching the same state overwrite each other.
            var singleMoves = GetSingleMoves(state);

            // With no legal move at the root, the unchanged state maps to an empty chain.
            if (singleMoves.Count == 0) {
                result[state] = currentChain;
            }

            foreach (var singleMove in singleMoves) {
                // ApplyMove mutates the state, so each branch works on its own copy and siblings
                // start from the same position.
                var newState = new GameModelState(state);

                newState.ApplyMove(singleMove);

                // A fresh list per branch keeps sibling chains from sharing appended moves.
                var newChain = new List<Move>(currentChain);
                newChain.Add(singleMove);

                // The search stops once the dice are used up or a player has won, so no moves are
                // searched after the last checker is borne off.
                if (newState.DiceHops.Count == 0 || newState.GetWinner() != 0) {
                    result[newState] = newChain;
                }
                else {
                    GetAllPossibleChains(newState, newChain, ref result);
                }
            }
        }

        /// <summary>
        /// diceUsed overrides the die recorded on the move; -1 records the hop itself. The target
        /// is clamped at 0 as in GetSingleMoves.
        /// </summary>
        private static Move GenerateMove(int startField, int hop, GameModelState state, int diceUsed = -1) {
            return new Move(state.CurrentPlayer, startField, Math.Max(0, startField - hop), diceUsed != -1 ? diceUsed : hop);
        }

        /// <summary>
        /// Returns every chain that starts with the checker on fieldId, including each prefix as
        /// its own entry. DiceHops must be non-empty. Each longer chain is a new list, so earlier
        /// entries are never extended.
        /// </summary>
        public static List<List<Move>> GetAvilableMoves(int fieldId, GameModelState state) {
            var result = new List<List<Move>>();

            // On doubles one checker can be followed for up to four equal steps.
            if (state.DiceHops.Count > 1 && state.DiceHops[0] == state.DiceHops[1]) {
                // moving player have double dices
                if (state.IsMoveValid(GenerateMove(fieldId, state.DiceHops[0], state), true)) {
                    // first move added to result
                    var firstCurrentAction = new List<Move>();
                    firstCurrentAction.Add(GenerateMove(fieldId, state.DiceHops[0], state));
                    result.Add(firstCurrentAction);
                    // if moving player have less 2 checkers on highest field and move is valid - added to result
                    if (state.GetCurrentPlayerPoint(25) < 2 && state.IsMoveValid(GenerateMove(fieldId - state.DiceHops[0], state.DiceHops[0], state, state.DiceHops[0]), false) &&
                        state.DiceHops.Count >= 2 && firstCurrentAction.Last().To > 0) {
                        // copy first move list for added 2 move variations
                        firstCurrentAction = new List<Move>(firstCurrentAction);
                        // The next step starts where the previous one landed. Requiring a count
                        // below 2 on 25 keeps a checker from continuing while another must still
                        // enter with the remaining dice.
                        firstCurrentAction.Add(GenerateMove(firstCurrentAction[0].To, state.DiceHops[1], state));
                        result.Add(firstCurrentAction);
                        // in current moment, checker which move was added, exists on field from which will be move (MoveForwards = false - attribute)
                        if (state.IsMoveValid(GenerateMove(fieldId - state.DiceHops[0] * 2, state.DiceHops[0], state, state.DiceHops[0]), false) &&
                            // last move doesnt move checker home
                            state.DiceHops.Count >= 3 && firstCurrentAction.Last().To > 0) {
                            // copy second move list for added 3 move variations
                            firstCurrentAction = new List<Move>(firstCurrentAction);
                            firstCurrentAction.Add(GenerateMove(firstCurrentAction[1].To, state.DiceHops[2], state));
                            result.Add(firstCurrentAction);
                            // in current moment, checker which move was added thrice, exists on field from which will be move (MoveForward = false - attribute)
                            if (state.IsMoveValid(GenerateMove(fieldId - state.DiceHops[0] * 3, state.DiceHops[0], state, state.DiceHops[0]), false) &&
                                // last move doesnt move checker home
                                state.DiceHops.Count >= 4 && firstCurrentAction.Last().To > 0) {
                                // copy third move list for added 4 move variations
                                firstCurrentAction = new List<Move>(firstCurrentAction);
                                firstCurrentAction.Add(GenerateMove(firstCurrentAction[2].To, state.DiceHops[3], state));
                                result.Add(firstCurrentAction);
                            }
                        }
                    }
                }
            }
            else {
                // For non-doubles both orders are tried. For example, dice 3 and 5 from 13 give
                // 13→10, 13→10→5, 13→8 and 13→8→5.
                if (state.IsMoveValid(GenerateMove(fieldId, state.DiceHops[0], state), true)) {
                    var firstCurrentAction = new List<Move>();
                    firstCurrentAction.Add(GenerateMove(fieldId, state.DiceHops[0], state));
                    result.Add(firstCurrentAction);
                    if (state.GetCurrentPlayerPoint(25) < 2 && // move from home field exist
                        state.DiceHops.Count > 1 && // throwed dices have 2 values
                        state.IsMoveValid(GenerateMove(fieldId - state.DiceHops[0], state.DiceHops[1], state, state.DiceHops[1]), false) && // value of second dice allowed as move
                        firstCurrentAction.Last().To > 0) {// last move not move checker home
                        firstCurrentAction = new List<Move>(firstCurrentAction);
                        firstCurrentAction.Add(GenerateMove(firstCurrentAction[0].To, state.DiceHops[1], state));
                        result.Add(firstCurrentAction);
                    }
                }
                // The reversed order (second die first) can reach the same final point through a
                // different intermediate point, which matters when one of the two is blocked.
                if (state.DiceHops.Count > 1 && state.IsMoveValid(GenerateMove(fieldId, state.DiceHops[1], state), true)) {
                    var firstCurrentAction = new List<Move>();
                    firstCurrentAction.Add(GenerateMove(fieldId, state.DiceHops[1], state));
                    result.Add(firstCurrentAction);
                    if (state.GetCurrentPlayerPoint(25) < 2 && state.DiceHops.Count > 1 && // throwed dices have 2 values
                        state.IsMoveValid(GenerateMove(fieldId - state.DiceHops[1], state.DiceHops[0], state, state.DiceHops[0]), false) && // value of second dice allowed as move
                        firstCurrentAction.Last().To > 0) { // last move not move checker home
                        firstCurrentAction = new List<Move>(firstCurrentAction);
                        firstCurrentAction.Add(GenerateMove(firstCurrentAction[0].To, state.DiceHops[0], state));
                        result.Add(firstCurrentAction);
                    }
                }
            }

            // A move is marked as a hit when the opponent has checkers on its target. Only the
            // first move in a chain that lands on a given point is marked, because that hit clears
            // the point. Moves to 0 keep their flag. The lists are shallow copies, so one Move
            // object appears in several chains; it sits at the same position each time, so it gets
            // the same flag.
            foreach (List<Move> variation in result) {
                List<int> pickedHitFields = new List<int>();
                foreach (Move m in variation) {
                    if (m.To > 0)
                    {
                        if (state.GetOpponentPoint(m.To) > 0 && !pickedHitFields.Contains(m.To))
                        {
                            m.IsHit = true;
                            pickedHitFields.Add(m.To);
                        }
                        else
                        {
                            m.IsHit = false;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// take all To moves from list
        /// </summary>
        /// <param name="list">moves</param>
        /// <returns>list with filds where can move</returns>
        public static List<int> FlatMovesTo(IEnumerable<IEnumerable<Move>> list)
        {
            // Targets are kept in order of first appearance without duplicates, and may include 0
            // for bearing off.
            List<int> result = new List<int>();
            foreach (IEnumerable<Move> vars in list)
            {
                foreach(Move vari in vars)
                {
                    if (!result.Contains(vari.To))
                    {
                        result.Add(vari.To);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// take all From moves from list
        /// </summary>
        /// <param name="list">moves</param>
        /// <returns>list with filds where sources checkers</returns>
        public static List<int> FlatMovesFrom(IEnumerable<IEnumerable<Move>> list)
        {
            // Sources are kept in order of first appearance without duplicates.
            List<int> result = new List<int>();
            foreach (IEnumerable<Move> vars in list)
            {
                foreach (Move vari in vars)
                {
                    if (!result.Contains(vari.From))
                    {
                        result.Add(vari.From);
                    }
                }
            }
            return result;
        }
    }
}
