/*
 * The five identity values: Male, Female, Both, Ignore and Neither.
 */
using UnityEngine.UI;

public enum RandomAvatarIdentity
{
	Male,
	Female,
	Both,
	Ignore,
	Neither
}
