/*
 * Sixteen states of the backgammon game model, from the opening roll through doubling,
 * celebrations and round and game completion, serialized through data contracts.
 */
using System.Runtime.Serialization;

namespace LORVIVIO.Backgammon.GameLogic.Data
{
    /// <summary>
    /// Data contract serialization writes only enum values whose members carry EnumMember, so any
    /// added state needs the attribute too.
    /// </summary>
    [DataContract]
    public enum ModelState
    {
        [EnumMember]
        InitialRoll,
        [EnumMember]
        DisplayWhoFirst,
        [EnumMember]
        WaitForMove,
        [EnumMember]
        AnimateMove,
        [EnumMember]
        LastMoveDelay,
        [EnumMember]
        SwitchToNextPlayer,
        [EnumMember]
        DiceRoll,
        [EnumMember]
        AnimateDouble,
        [EnumMember]
        ConfirmDouble,
        [EnumMember]
        TakeOrDrop,
        [EnumMember]
        AiTakeDouble,
        [EnumMember]
        AiDropDouble,
        [EnumMember]
        GammonCelebration,
        [EnumMember]
        BackgammonCelebration,
        [EnumMember]
        RoundComplete,
        [EnumMember]
        GameComplete
    }
}
