/// <summary>
/// An exercise's "status" from the server, as an enum (same numbers as ExerciseData.ExerciseStatus).
/// </summary>
public enum ExerciseStatus
{
	PENDING = ExerciseData.ExerciseStatus.unlocked,
	READY = ExerciseData.ExerciseStatus.done
}
