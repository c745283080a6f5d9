/// <summary>
/// The four views of an isometric sprite (SpriteInfo.CurrentOrientation and the house rows store them as ints).
/// </summary>
public static class CharacterAnimationManager
{
	public enum Orientation
	{
		FRONT_RIGHT = 0,
		FRONT_LEFT = 1,
		BACK_LEFT = 2,
		BACK_RIGHT = 3
	}
}
