/// <summary>
/// Player gender with the fixed numbers 0 and 1.
/// </summary>
public enum Gender
{
	MALE = 0,
	FEMALE = 1
}
