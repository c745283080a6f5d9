using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
	// Rules the mission diary and the activity catalogue rest on.
	public class MissionDataTests : EngineTest
	{
		[Fact]
		public void PlayerPrefsSerializerKeepsAMissionsExerciseAcrossSaveAndLoad()
		{
			ExerciseData saved = new ExerciseData { id = 7, type = ExerciseData.ExerciseType.link, title = "Pairs",
				status = ExerciseData.ExerciseStatus.done, data = new List<object> { "cat", "dog" } };
			PlayerPrefsSerializer.Save("Mission_3", saved);

			ExerciseData loaded = PlayerPrefsSerializer.Load<ExerciseData>("Mission_3");

			Assert.Equal(7, loaded.id);
			Assert.Equal("Pairs", loaded.title);
			Assert.Equal(ExerciseData.ExerciseStatus.done, loaded.status);
			Assert.Equal(new object[] { "cat", "dog" }, loaded.data.Cast<object>());
			PlayerPrefsSerializer.Clear("Mission_3");
			Assert.Null(PlayerPrefsSerializer.Load<ExerciseData>("Mission_3"));
		}

		[Fact]
		public void ActivityMissionCountsStarsOnlyOnceCompleted()
		{
			ActivityMission open = new ActivityMission(1, 2, false, "Airport", "", 3, 2, 1, System.DateTime.UtcNow, System.DateTime.UtcNow, null);
			ActivityMission done = new ActivityMission(1, 2, true, "Airport", "", 3, 2, 1, System.DateTime.UtcNow, System.DateTime.UtcNow, null);

			Assert.Equal(0, open.GetTotalStars());
			Assert.Equal(6, done.GetTotalStars());
		}
	}
}
