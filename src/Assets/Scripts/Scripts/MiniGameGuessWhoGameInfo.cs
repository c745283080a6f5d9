/*
 * Asset holding the Guess Who question list and the card list as serialized data.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniGameGuessWhoGameInfo : ScriptableObject
{
	public List<MiniGameGuessWhoQuestion> Questions = new List<MiniGameGuessWhoQuestion>();
	public List<MiniGameGuessWhoCard> cards = new List<MiniGameGuessWhoCard>();
}
