// Traits of a Guess Who card (CharInfo); the game compares them through CharInfo.GetProperties().
public enum HairColour { }
public enum Glasses { }
public enum Hat { }
public enum Mood { }
