/// <summary>
/// Tile orientation, as stored in the house rows. The editor's sprite views (main, main2, alt, alt2) take the same
/// numbers as SpriteInfo gives them through CharacterAnimationManager.Orientation; FurnitureObject names them by corner.
/// </summary>
public enum Orientations
{
	main = (int)CharacterAnimationManager.Orientation.FRONT_RIGHT,
	main2 = (int)CharacterAnimationManager.Orientation.FRONT_LEFT,
	alt2 = (int)CharacterAnimationManager.Orientation.BACK_LEFT,
	alt = (int)CharacterAnimationManager.Orientation.BACK_RIGHT,
	NW = 0,
	NE = 1,
	SW = 2,
	SE = 3
}
