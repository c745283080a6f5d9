/*
 * Runs the tutorial as a list of action components, one at a time. BeginTutorial sets the starting
 * index and requests the data. GetTutorialDataSuccess parses the "actions" list, restores the
 * right scene when resuming, and starts the chain. Each NextAction call builds a fresh GameObject
 * holding the action type that the JSON "type" number points to, and starts it with the step's
 * "data" list.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Schema;
using UnityEngine;
using MiniJSON;

public class TutorialManager : Singleton<TutorialManager>{
	
	private IList actionList;

	private GameObject actionGameObject;
	/// <summary>
	/// The position in this list is the numeric "type" used in the JSON. For example, type 0 is a
	/// scene load and type 12 is a checkpoint, so reordering the list changes how the data is read.
	/// </summary>
	private List<Type> actionTypes = new List<Type>() { typeof(TutorialActionLoadScene), typeof(TutorialActionHostessPopup), typeof(TutorialActionSetAnimation), typeof(TutorialActionSpeechBubble), typeof(TutorialActionPointer), typeof(TutorialActionBlockInput), typeof(TutorialActionUnblockInput), typeof(TutorialActionInfoPopUp), typeof(TutorialActionRewardPopup), typeof(TutorialActionWaitForScene), typeof(TutorialActionWordInWorld)
		, typeof(TutorialActionLoadMission), typeof(TutorialActionCheckpoint) };

	/// <summary>
	/// Index of the next action to start. It is advanced before an action starts.
	/// </summary>
	private int nextActionIndex = 0;

	public TutorialManager()
	{
		
	}
	public void BeginTutorial(int startingIndex)
	{
		nextActionIndex = startingIndex;
		// The actions start only after the asynchronous reply reaches GetTutorialDataSuccess.
		Server.GetTutorialData();

	}
	
	void OnEnable()
	{
		Server.getTutorialSuccess += GetTutorialDataSuccess;
		Server.getTutorialFailed += GetTutorialDataFailed;
		Server.setTutorialCheckpointSuccess += SetTutorialCheckpointSuccess;
		Server.setTutorialCheckpointFailed += SetTutorialCheckpointFailed;
	}
	void OnDisable()
	{
		Server.getTutorialSuccess -= GetTutorialDataSuccess;
		Server.getTutorialFailed -= GetTutorialDataFailed;
		Server.setTutorialCheckpointSuccess -= SetTutorialCheckpointSuccess;
		Server.setTutorialCheckpointFailed -= SetTutorialCheckpointFailed;
	}
	
	public void SetTutorialCheckpointSuccess(string result)
	{
		UnityEngine.Debug.Log("Tutorial checkpoint setted: " + result);
	}
	public void SetTutorialCheckpointFailed(int errorcode, string message)
	{
		UnityEngine.Debug.LogError("Error " + errorcode + ": " + message + " setting tutorial checkpoint");
	}



	void Update ()
	{
		
	}

	public void NextAction()
	{
		// When the list is done, the checkpoint is cleared to -1 both locally and on the server,
		// and the tutorial is marked finished.
		if (nextActionIndex >= actionList.Count)
		{			
            User.SetTutorialCheckpoint(-1);
					Server.setTutorialCheckpoint(-1);       
			User.SetTutorialFinished(true);
		}
		else
		{
			IDictionary currentAction = (IDictionary)actionList[nextActionIndex];
			int actionType = Convert.ToInt32(currentAction["type"]);
			IList actionParams = (IList)(currentAction["data"]);

            // A checkpoint saves its own index, so a later BeginTutorial with that index resumes
            // from it.
            if (actionTypes[actionType] == typeof(TutorialActionCheckpoint))
            {
                 User.SetTutorialCheckpoint(nextActionIndex);
						Server.setTutorialCheckpoint(nextActionIndex); 
            }
			
			nextActionIndex++;

			// Only one action object exists at a time. The previous one is removed at once, before
			// the new component is added.
			if(actionGameObject != null)
			{
				UnityEngine.Object.DestroyImmediate(actionGameObject);
			}

			actionGameObject = new GameObject(string.Empty + actionTypes[actionType]);
            TutorialAction action = (TutorialAction)actionGameObject.AddComponent(actionTypes[actionType]);
			action.StartAction(actionParams);
		}
	}

	public void GetTutorialDataSuccess(string result)
	{
		IDictionary resultDictionary = Json.Deserialize(result) as IDictionary;

		actionList = resultDictionary["actions"] as IList;

		// When resuming, the scene that was active at that index has to be loaded again before
		// going on.
		if (nextActionIndex > 0) // Load actual scene
		{
			int i;
			// Scans backwards, starting at the resume index, for the nearest scene-load action.
			// For example, resuming at 7 with a scene load at 4 checks 7, 6, 5 and 4, then starts
			// the action at 4 while nextActionIndex stays at 7.
			for (i = nextActionIndex; i >= 0; i--)
			{
				IDictionary auxiliarAction = (IDictionary)actionList[i];
				int typeAux = Convert.ToInt32(auxiliarAction["type"]);


				if(actionTypes != null && actionTypes.Count > typeAux && actionTypes[typeAux] == typeof(TutorialActionLoadScene))
				{
					if (nextActionIndex > i)
					{
						if (actionGameObject != null)
						{
							UnityEngine.Object.DestroyImmediate(actionGameObject);
						}
						
						actionGameObject = new GameObject(string.Empty + actionTypes[typeAux]);
						IList actionParams = (IList)(auxiliarAction["data"]);
						TutorialAction action = (TutorialAction)actionGameObject.AddComponent(actionTypes[typeAux]);

					    action.StartAction(actionParams);
					}
					else
					{
						// The scene load sits at the resume index itself, so the normal path runs
						// it.
						NextAction();
					}
					break;
				}
			}
			// No scene load was found before the resume index, so the tutorial simply continues
			// from it.
			if (i < 0)
				NextAction();
		}
		else
		{
			NextAction();
		}

	}

	public void GetTutorialDataFailed(int errorcode, string message)
	{
		UnityEngine.Debug.LogError("Error " + errorcode + ": " + message + " getting tutorial data");
	}
	
}
