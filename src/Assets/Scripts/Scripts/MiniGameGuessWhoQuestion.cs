/// <summary>
/// Serializable question text paired with the property index and value it tests.
/// </summary>
[System.Serializable]
public class MiniGameGuessWhoQuestion
{
	public string question;
	public int propertyID;
	public int propertyValue;
	
	public MiniGameGuessWhoQuestion(string quest, int propID, int propVal) {
		question = quest;
		propertyID = propID;
		propertyValue = propVal;
	}
}
