/*
 * Four AI difficulty levels, Easy through Expert, serialized by name through data contracts.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LORVIVIO.Backgammon.GameLogic.Players
{
    [DataContract]
    public enum AIDifficulty
    {
        [EnumMember]
        Easy,
        [EnumMember]
        Medium,
        [EnumMember]
        Hard,
        [EnumMember]
        Expert
    }
}
