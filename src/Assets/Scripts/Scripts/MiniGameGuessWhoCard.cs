/// <summary>
/// Serializable card data: a sprite path and that character's property values.
/// </summary>
[System.Serializable]
public class MiniGameGuessWhoCard
{
    public string spritepath;
    public int[] propertyValuesArray;
	
	public MiniGameGuessWhoCard(string path, int[] propval) {
		spritepath = path;
		propertyValuesArray = propval;
	}
}
