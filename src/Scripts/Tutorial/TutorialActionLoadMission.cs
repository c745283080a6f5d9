/*
 * Stores the mission ID from parameters[0], keeps this object alive across the load, and loads the
 * Mission scene. OnFinish runs half a second after the first LateUpdate that follows the load.
 */
using UnityEngine;
using System.Collections;

public class TutorialActionLoadMission : TutorialAction
{
    private bool levelLoaded = false;

    public override void StartAction(IList parameters)
    {
        Debug.Log("<color=green>TutorialActionLoadMission Start Action</color>");

        int missionID = System.Convert.ToInt32(parameters[0]);

        User.SetMissionID(missionID);

        DontDestroyOnLoad(gameObject);
		Application.LoadLevel("Mission");
    }

    void OnLevelWasLoaded()
    {
        levelLoaded = true;
    }

    void LateUpdate()
    {
        if (levelLoaded)
        {
            Invoke("OnFinish", 0.5f);
            // Cleared so each load schedules OnFinish only once.
            levelLoaded = false;
        }
    }
}
