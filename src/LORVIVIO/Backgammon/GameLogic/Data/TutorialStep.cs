/*
 * Ordered steps of the backgammon tutorial, from Idle through Finish, serialized by member name
 * through data contracts. Covered topics include the opening roll, move options, blocked points,
 * the bar, opponent moves, doubling, bearing off, multipoint games, gammons and backgammons.
 */
using System.Runtime.Serialization;

namespace LORVIVIO.Backgammon.GameLogic.Data
{
    [DataContract]
    public enum TutorialStep
    {
        /// <summary>
        /// Only Idle has an explicit value, so each later member takes the previous value plus one.
        /// With 49 members, InitRoll is 1, BarInfo is 16, Double is 30 and Finish is 48. Inserting
        /// a member in the middle shifts the numbers of every member after it, though serialized
        /// data keeps working because EnumMember values are written by name.
        /// </summary>
        [EnumMember]
        Idle = 0,
        [EnumMember]
        InitRoll,
        [EnumMember]
        BeginGameInfo1,
        [EnumMember]
        BeginGameInfo2,
        [EnumMember]
        BeginGameInfo3,
        [EnumMember]
        MoveOptionsInfo1,
        [EnumMember]
        MoveOptionsInfo2,
        [EnumMember]
        MoveOptionsInfo3,
        [EnumMember]
        MoveOptionsInfo4,
        [EnumMember]
        MoveOptionsInfo5,
        [EnumMember]
        BlockedFields,
        [EnumMember]
        ShowBlockFields,
        [EnumMember]
        MoveChecker,
        [EnumMember]
        EndOfTurnInfo1,
        [EnumMember]
        EndOfTurnInfo2,
        [EnumMember]
        KnockPieces,
        [EnumMember]
        BarInfo,
        [EnumMember]
        BarInfo2,
        [EnumMember]
        BarInfo3,
        [EnumMember]
        BarInfo4,
        [EnumMember]
        GetPiecesOffTheBar,
        [EnumMember]
        MovePiecesFromTheBar1,
        [EnumMember]
        MovePiecesFromTheBar2,
        [EnumMember]
        MovePiecesFromTheBar3,
        [EnumMember]
        MovePiecesFromTheBar4,
        [EnumMember]
        MovePiecesFromTheBar5,
        [EnumMember]
        MovePiecesFromTheBar6,
        [EnumMember]
        OpponentMove,
        [EnumMember]
        OpponentMove2,
        [EnumMember]
        OpponentMove3,
        [EnumMember]
        Double,
        [EnumMember]
        Double2,
        [EnumMember]
        Double3,
        [EnumMember]
        Double4,
        [EnumMember]
        Double5,
        [EnumMember]
        FinishGameInfo1,
        [EnumMember]
        FinishGameInfo2,
        [EnumMember]
        FinishGameInfo3,
        [EnumMember]
        RollingDiece2,
        [EnumMember]
        BearingOffPieces1,
        [EnumMember]
        BearingOffPieces2,
        [EnumMember]
        BearingOffPieces3,
        [EnumMember]
        BearingOffPieces4,
        [EnumMember]
        MultipointGame,
        [EnumMember]
        Gammons1,
        [EnumMember]
        Gammons2,
        [EnumMember]
        Backgammons1,
        [EnumMember]
        Backgammons2,
        [EnumMember]
        Finish
    }
}
