using UnityEngine;


public class Constants {


	public static Vector3 isoOffset;
	
	#region Public Fields
	
	// DEBUG
	public static bool debugMode = false;
	public static Color debugISOColor = Color.magenta;
	public static Color debug2DColor = Color.green;
	
	// ISOMETRIC TILE MODIFIERS
	public static float tileWidth = 1.0f;
	public static float tileHeight = 0.5f;
	public static int isoCellsX = 0;
	public static int isoCellsY = 0;
	
	/// <summary>
	/// 0.2 secs is the longest value that will be accepted as a 'tap' between button down and up.
	/// </summary>
	public static float longClink = 0.2f;
	public static bool lockPan = false;
	
	public static float voiceVolume = 0.8f;
	public static float generalVolume = 0.8f;
	
	#endregion
}
