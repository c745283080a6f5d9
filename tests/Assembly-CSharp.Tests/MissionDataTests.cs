using Xunit;

namespace Tests
{
	// A rule the mission diary rests on (its PlayerPrefs cache is driven by DiaryTests, E11-E13).
	public class MissionDataTests : EngineTest
	{
		[Fact]
		public void ActivityMissionCountsStarsOnlyOnceCompleted()
		{
			// The two missions differ only in the completed flag, so the 0 against 6 comes from
			// that flag alone.
			ActivityMission open = new ActivityMission(1, 2, false, "Airport", "", 3, 2, 1, System.DateTime.UtcNow, System.DateTime.UtcNow, null);
			ActivityMission done = new ActivityMission(1, 2, true, "Airport", "", 3, 2, 1, System.DateTime.UtcNow, System.DateTime.UtcNow, null);

			Assert.Equal(0, open.GetTotalStars());
			Assert.Equal(6, done.GetTotalStars());
		}
	}
}
