namespace LORVIVIO.Backgammon.DialogState
{
	/// <summary>
	/// Values follow declaration order, so inserting a member renumbers all later ones wherever
	/// they are kept as integers.
	/// </summary>
	public enum DialogAction
	{
		None, 				// Empty
		Block,				// Dialog is blocked
		BackButton,			// Back Button
		InitialRoll,		// Dice roll to establish turns
		Continue, 			// Continue Button
		Accept,				// Accept Button
		Reject,				// Reject Button
		ReplayTutorial,		// Replay Tutorial Button
		Purchase,			// Advert Purchase button
		Review,				// Advert Review Button
		Interstitial,		// Interstitial advert
		Video,				// Video advert
		Native,				// Native advert
		Selector1,			// Id selector to avoid ambiguity
		Selector2,			// Id selector to avoid ambiguity
		Selector3,			// Id selector to avoid ambiguity
		Selector4,			// Id selector to avoid ambiguity
		Selector5,			// Id selector to avoid ambiguity
		Selector6,			// Id selector to avoid ambiguity
	}
}
