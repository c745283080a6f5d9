/// <summary>
/// Scene and map names as enums, nested under one holder class.
/// </summary>
public class Statics
{
	public class Maps
	{
		public enum MapType
		{
			academy
		}
	}

	public enum SceneName
	{
		House,
		Mission,
		MissionDiary,
		Work
	}
}
