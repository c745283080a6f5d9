/*
 * Base for the pages opened from a mission: subclasses override Clear and Initialize, and
 * Initialize here only calls Clear.
 */
using UnityEngine;

public class MissionDiaryHUDTab : MonoBehaviour
{
	protected MissionDiaryHUDTabMission tabMission;
    protected ActivityMission mission;
    protected int index;

    public virtual void Clear()
    {
    }

	public virtual void Initialize(MissionDiaryHUDTabMission tabMission, ActivityMission mission, int index)
	{
        Clear();
    }
}
