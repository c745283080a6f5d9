/*
 * Shows a mission's exercise stars, fills a paged grid with one selector per exercise, and runs
 * the chosen exercise as a child view built from the prefab that matches its type. Initialize
 * rebuilds the grid through SetExercises, which also picks the first unfinished exercise, and then
 * opens that exercise through SelectExercise. The selectors in exerciseList, the running view in
 * currentExercise and the index in selectedExercise are shared by these calls. selectedExercise
 * indexes both exerciseList and mission.exerciseList. When an exercise reports back through
 * OnFinishExercise, progress is posted to the server. Then either the next exercise is unlocked
 * and opened, or the mission tab is told that the exercises are complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionDiaryHUDTabExercises : MissionDiaryHUDTab
{
	#region InEditor
	/// <summary>
	/// Stars come in pairs, and pair k uses entries 2k and 2k+1. The list needs an even number of
	/// entries, because each pass of the star loop reads entry i + 1.
	/// </summary>
	public List<GameObject> starList;
	public UIGrid exerciseGrid;
	/// <summary>
	/// Instantiated once per grid cell; the instance must carry a MissionDiaryHUDExerciseSelector
	/// component.
	/// </summary>
	public UnityEngine.Object exerciseSelectorPrefab;
	
	/// <summary>
	/// View prefabs, one for each exercise type code handled in SelectExercise.
	/// </summary>
	public GameObject exerciseLink;
	public GameObject exerciseMultiSelect;
	public GameObject exerciseMultiSelectImg;
	public GameObject exerciseRoll;
	public GameObject exerciseSorting;
	public GameObject exerciseSortingLetters;
	public GameObject exerciseSortingWords;
	#endregion
	
	/// <summary>
	/// Selectors in grid order: one per mission exercise, followed by the zero-scale padding cells.
	/// Its Count can therefore exceed mission.exerciseList.Count. It stays null until the first
	/// SetExercises.
	/// </summary>
	List<MissionDiaryHUDExerciseSelector> exerciseList = null;
	/// <summary>
	/// The exercise view launched by SelectExercise. It is destroyed by Clear and before another
	/// view is launched.
	/// </summary>
	GameObject currentExercise = null;
	/// <summary>
	/// Starts out of range, so the first SelectExercise has no previous selector to reset.
	/// SetExercises overwrites it with the index it picks.
	/// </summary>
	int selectedExercise = int.MaxValue;
	
	/// <summary>
	/// Only the running exercise view is removed. The grid and its selectors stay until
	/// SetExercises rebuilds them.
	/// </summary>
	public override void Clear()
	{
		if (currentExercise != null)
		{
			GameObject.Destroy(currentExercise);
		}
		currentExercise = null;
	}
	
	public override void Initialize(MissionDiaryHUDTabMission tabMission, ActivityMission mission, int index)
	{
		// Clear runs first, so a view from an earlier mission is destroyed before the fields point
		// at the new mission.
		Clear();
		
		this.tabMission = tabMission;
		this.mission = mission;
		this.index = index;
		
		// Stars
		for (int i = 0; i < starList.Count; i += 2)
		{
			// (i + 2) / 2 is the 1-based pair number. With exerciseStars = 1 and four entries,
			// pair 1 (i = 0) hides entry 0 and shows entry 1, while pair 2 (i = 2) shows entry 2
			// and hides entry 3.
			if ((i + 2) / 2 <= mission.exerciseStars)
			{
				starList[i].SetActive(false);
				starList[i + 1].SetActive(true);
			}
			else
			{
				starList[i].SetActive(true);
				starList[i + 1].SetActive(false);
			}		
		}

		// Exercises
		SetExercises();
		// selectedExercise now holds the index SetExercises picked. That is the first unfinished
		// exercise, or the last one when all are done.
		SelectExercise(selectedExercise);
	}
	
	/// <summary>
	/// Creates the selector list on first use. Later calls empty the grid and the list so that
	/// SetExercises can rebuild them.
	/// </summary>
	void InitExerciseList()
	{
		if (exerciseList == null)
		{
			exerciseList = new List<MissionDiaryHUDExerciseSelector>();
		}
		else
		{
			// DestroyImmediate is required here: Destroy is deferred to the end of the frame, so
			// childCount would never drop and this loop would not end.
			while (exerciseGrid.transform.childCount > 0)
			{
				GameObject.DestroyImmediate(exerciseGrid.transform.GetChild(0).gameObject);
			}
			exerciseList.Clear();
		 
			// The grid and page view are refreshed after emptying, so their layout and pages match
			// zero children.
			exerciseGrid.Reposition();
			exerciseGrid.GetComponent<PageScrollView>().RefreshMe();
		}
	}
	
	/// <summary>
	/// Rebuilds the selectors, chooses the exercise to open, and pads the grid with invisible cells
	/// up to a whole number of 12-cell pages.
	/// </summary>
	void SetExercises()
	{	
		InitExerciseList();
		
		// Holds the selected index + 1 once it is found; int.MaxValue means none has been found
		// yet. Both the selected flag and the unlocked flag depend on it.
		int firstIncomplete = int.MaxValue;

		for (int i = 0; i < mission.exerciseList.Count; ++i)
		{
			// The order value is 3 per full page of 12, plus the index within the page mod 3. For
			// example, i = 0, 1, 2 give 0, 1, 2; i = 3 gives 0 again; i = 14 gives 3 + 2 = 5.
			int exerciseOrder = (3 * (i / 12) + (i % 12) % 3);
			bool isDone = mission.exerciseList[i].isDone;
			bool isUnlocked = false;
			bool isSelected = false;
			
			// The first unfinished exercise becomes selected. If every exercise is done, the
			// last-index test selects the final exercise instead.
			if(!isDone || i == (mission.exerciseList.Count - 1))
			{
				if (firstIncomplete == int.MaxValue)
				{
					// Fist incomplete exercise
					isSelected = true;
					selectedExercise = i;
					firstIncomplete = i + 1;
				}
			}
			
			// An exercise is unlocked only when it is unfinished and comes after the selected one.
			// The selected index itself is below firstIncomplete, and earlier indexes are compared
			// against int.MaxValue, so neither is unlocked.
			isUnlocked = !isDone && !(i < firstIncomplete);
			
			GameObject prefab = GameObject.Instantiate(exerciseSelectorPrefab) as GameObject;
			// Names put the three-digit order value before the index, such as 005Exercise014 for i
			// = 14. Compared as strings, they group by order value first: 000Exercise000,
			// 000Exercise003, 001Exercise001.
			prefab.name = exerciseOrder.ToString("000") + "Exercise" + i.ToString("000");
			prefab.GetComponent<MissionDiaryHUDExerciseSelector>().Initialize(this, i, isDone, isUnlocked, isSelected, exerciseOrder);
			// Assigning a parent keeps the world scale, which changes localScale. The next line
			// resets localScale to 1.
			prefab.transform.parent = exerciseGrid.transform;
			prefab.transform.localScale = new Vector3(1f, 1f, 1f);
			exerciseList.Add(prefab.GetComponent<MissionDiaryHUDExerciseSelector>());
			
		}

		// Fill grid
		int numInvisible = mission.exerciseList.Count;
		// Pads up to the next multiple of 12. For example, 14 exercises give ceil(14 / 12) * 12 -
		// 14 = 10 padding cells, while 12 or 0 exercises give none.
		numInvisible = (Mathf.CeilToInt((numInvisible / 12f)) * 12) - numInvisible;
		
		for (int i = 0; i < numInvisible; ++i)
		{
			int exerciseOrder = (3 * ((mission.exerciseList.Count + i) / 12) + ((mission.exerciseList.Count + i) % 12) % 3);
			
			GameObject prefab = GameObject.Instantiate(exerciseSelectorPrefab) as GameObject;
			prefab.name = exerciseOrder.ToString("000") + "Exercise" + (mission.exerciseList.Count + i).ToString("000");
			// Padding cells reuse exercise index 0 and are flagged as not done, unlocked and not
			// selected.
			prefab.GetComponent<MissionDiaryHUDExerciseSelector>().Initialize(this, 0, false, true, false, exerciseOrder);
			prefab.transform.parent = exerciseGrid.transform;
			// Zero scale hides the cell but keeps it in the layout. OnFinishExercise treats
			// localScale.x == 0 as the end of the real exercises.
			prefab.transform.localScale = new Vector3(0f, 0f, 0f);
			exerciseList.Add(prefab.GetComponent<MissionDiaryHUDExerciseSelector>());
			
		}
		
		exerciseGrid.hideInactive = false;	// Invisible elements used to fill de scrollpages are not hidden
		exerciseGrid.Reposition();			// Reposition
		exerciseGrid.GetComponent<PageScrollView>().RefreshMe();
	}
	
	/// <summary>
	/// Closes the running view, moves the highlight to exerciseIndex, launches the view for that
	/// exercise's type and pages the grid to it. It does nothing before the grid has been built.
	/// </summary>
	public void SelectExercise(int exerciseIndex)
	{
		if(exerciseList == null)
			return;
		
		// Destroy is deferred to the end of the frame. The reference is replaced below only when
		// the exercise type has a launcher.
		if(currentExercise != null)
		{
			GameObject.Destroy(currentExercise);
		}
		
		if(exerciseList.Count == 0)
		{
			return;
		}
		
		// Deselect previous
		if (selectedExercise >= 0 && selectedExercise < exerciseList.Count)
		{
			exerciseList[selectedExercise].SetUnlocked();
		}
		
		// Clamping turns an out-of-range request into the nearest cell: int.MaxValue with 24 cells
		// gives 23, and -3 gives 0.
		selectedExercise = Mathf.Clamp(exerciseIndex, 0, exerciseList.Count - 1);
		exerciseList[selectedExercise].SetSelected();
		ActivityMissionExercise exercise = mission.exerciseList[selectedExercise];
		// Each handled type code maps to one launcher. Any other code launches nothing, and
		// currentExercise keeps the reference destroyed above.
		switch (exercise.exerciseType)
		{
			case 1:
				currentExercise = LaunchExerciseRoll(exercise.exerciseData, exercise.iconCenter, exercise.iconLeft, exercise.iconRight);
				break;
			case 6:
				currentExercise = LaunchExerciseMultiSelect(exercise.exerciseData, exercise.iconCenter, exercise.iconLeft, exercise.iconRight);
				break;
			case 10:
				currentExercise = LaunchExerciseSorting(exercise.exerciseData, exercise.iconCenter, exercise.iconLeft, exercise.iconRight);
				break;
			case 12:
				currentExercise = LaunchExerciseSortingLetters(exercise.exerciseData, exercise.iconCenter, exercise.iconLeft, exercise.iconRight);
				break;
			case 15:
				currentExercise = LaunchExerciseLink(exercise.exerciseData, exercise.iconCenter, exercise.iconLeft, exercise.iconRight);
				break;
			case 21:
				currentExercise = LaunchExerciseMultiSelectImg(exercise.exerciseData, exercise.iconCenter, exercise.iconLeft, exercise.iconRight);
				break;
			case 22:
				currentExercise = LaunchExerciseSortingWords(exercise.exerciseData, exercise.iconCenter, exercise.iconLeft, exercise.iconRight);
				break;
		}

		// Pages hold 12 cells, so index 13 goes to page 1.
		int page = selectedExercise / 12;
		exerciseGrid.GetComponent<PageScrollView>().GoToPage(page);
	}

	#region LauncherExercises
	/// <summary>
	/// Converts each entry of data into an ExerciseData. Each entry is a dictionary with title,
	/// options, audio, image, showInstructions and instructions keys. The method then adds the
	/// multi-select view as a child of this tab and initializes it. data needs at least one entry,
	/// because samples[0] supplies the instructions flag for the whole set.
	/// </summary>
	GameObject LaunchExerciseMultiSelect(IList data, string iconCenter, string iconLeft, string iconRight)
	{
		List<ExerciseData> samples = new List<ExerciseData>();
		for(int i = 0; i < data.Count; i++)
		{
			IDictionary ex = (IDictionary)data[i];
			ExerciseData sample = new ExerciseData();
			
	        sample.type = 1;
	        sample.status = 1;
	        sample.title = (string) ex["title"];
			
			// Option
			sample.data = (IList) ex["options"];
			
	        sample.audio = (string)ex["audio"];
	        sample.image = (string) ex["image"];
			// Convert.ToBoolean accepts a bool, a number or a "true"/"false" string, and returns
			// false for null.
			sample.showinstructions = System.Convert.ToBoolean(ex["showInstructions"]);
			sample.instructions = (string)ex["instructions"];
			
			samples.Add(sample);
		}
		
		GameObject exercise = NGUITools.AddChild(this.gameObject, exerciseMultiSelect);
		exercise.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
	  	// Adds 200 to the depth of the view's widgets.
	  	NGUITools.AdjustDepth(exercise, 200);
	
		ExerciseMultiSel script =  exercise.GetComponent<ExerciseMultiSel>();
		// The view gets every sample, this tab's GameObject and the three icon names. Only the
		// first sample's instructions flag is passed.
		script.Init(samples, this.gameObject, samples[0].showinstructions, true, iconCenter, iconLeft, iconRight);  
		// The view is placed 500 units along x in this tab's local space.
		Vector3 position = new Vector3(500, 0, 0);
		exercise.transform.localPosition = position;
		
		return exercise;
	}
	
	/// <summary>
	/// Same flow as LaunchExerciseMultiSelect, but with type code 7 and no image field. The view is
	/// also explicitly activated before Init.
	/// </summary>
	GameObject LaunchExerciseMultiSelectImg(IList data, string iconCenter, string iconLeft, string iconRight)
	{
		List<ExerciseData> samples = new List<ExerciseData>();
		for(int i = 0; i < data.Count; i++)
		{
			IDictionary ex = (IDictionary)data[i];
			ExerciseData sample = new ExerciseData();
			
	        sample.type = 7;
	        sample.status = 1;
	        sample.title = (string) ex["title"];
			
			// Option
			sample.data = (IList) ex["options"];
			
	        sample.audio = (string)ex["audio"];
			sample.showinstructions = System.Convert.ToBoolean(ex["showInstructions"]);
			sample.instructions = (string)ex["instructions"];
			
			samples.Add(sample);
		}
		
		GameObject exercise = NGUITools.AddChild(this.gameObject, exerciseMultiSelectImg);
		exercise.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
	  	NGUITools.AdjustDepth(exercise, 200);
	
		ExerciseMultiSelImage script =  exercise.GetComponent<ExerciseMultiSelImage>();
		NGUITools.SetActive(exercise, true); 
		script.Init(samples, this.gameObject, samples[0].showinstructions, true, iconCenter, iconLeft, iconRight);  
		Vector3 position = new Vector3(500, 0, 0);
		exercise.transform.localPosition = position;
		
		return exercise;
	}
	
	/// <summary>
	/// Roll exercises read their items from the "rolls" key rather than "options", and their
	/// samples use type code 0.
	/// </summary>
	GameObject LaunchExerciseRoll(IList data, string iconCenter, string iconLeft, string iconRight)
	{
		List<ExerciseData> samples = new List<ExerciseData>();
		
		for(int i = 0; i < data.Count; i++)
		{
			IDictionary ex = (IDictionary)data[i];
			ExerciseData sample = new ExerciseData();
			
	        sample.type = 0;
	        sample.status = 1;
	        sample.title = (string) ex["title"];
			
			// Options
			sample.data = (IList) ex["rolls"];
			
	        sample.audio = (string)ex["audio"];
	        sample.showinstructions = System.Convert.ToBoolean(ex["showInstructions"]);
			sample.instructions = (string)ex["instructions"];
			
			samples.Add(sample);
		}
		
		GameObject exercise = NGUITools.AddChild(this.gameObject, exerciseRoll);
		exercise.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
	  	NGUITools.AdjustDepth(exercise, 200);
	
		ExerciseRoll script =  exercise.GetComponent<ExerciseRoll>();
		NGUITools.SetActive(exercise, true); 
		script.Init(samples, this.gameObject, samples[0].showinstructions, true, iconCenter, iconLeft, iconRight);  
		Vector3 position = new Vector3(500, 0, 0);
		exercise.transform.localPosition = position;
		
		return exercise;
	}
	
	/// <summary>
	/// Link exercises use type code 4. The conversion, scale, depth and placement are the same as
	/// in the other launchers.
	/// </summary>
	GameObject LaunchExerciseLink(IList data, string iconCenter, string iconLeft, string iconRight)
	{
		List<ExerciseData> samples = new List<ExerciseData>();
		
		for(int i = 0; i < data.Count; i++)
		{
			IDictionary ex = (IDictionary)data[i];
			ExerciseData sample = new ExerciseData();
			
	        sample.type = 4;
	        sample.status = 1;
	        sample.title = (string) ex["title"];
			
			// Options
			sample.data = (IList) ex["options"];
			
	        sample.audio = (string)ex["audio"];
	        sample.showinstructions = System.Convert.ToBoolean(ex["showInstructions"]);
			sample.instructions = (string)ex["instructions"];
			
			samples.Add(sample);
		}
		
		GameObject exercise = NGUITools.AddChild(this.gameObject, exerciseLink);
		exercise.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
	  	NGUITools.AdjustDepth(exercise, 200);
	
		ExerciseLink script =  exercise.GetComponent<ExerciseLink>();
		NGUITools.SetActive(exercise, true); 
		script.Init(samples, this.gameObject, samples[0].showinstructions, true, iconCenter, iconLeft, iconRight);  
		Vector3 position = new Vector3(500, 0, 0);
		exercise.transform.localPosition = position;
		
		return exercise;
	}
	
	/// <summary>
	/// Sorting exercises use type code 8, with items taken from "options".
	/// </summary>
	GameObject LaunchExerciseSorting(IList data, string iconCenter, string iconLeft, string iconRight)
	{
		List<ExerciseData> samples = new List<ExerciseData>();
		
		for(int i = 0; i < data.Count; i++)
		{
			IDictionary ex = (IDictionary)data[i];
			ExerciseData sample = new ExerciseData();
			
	        sample.type = 8;
	        sample.status = 1;
	        sample.title = (string) ex["title"];
			
			// Options
			sample.data = (IList) ex["options"];
			
	        sample.audio = (string)ex["audio"];
	        sample.showinstructions = System.Convert.ToBoolean(ex["showInstructions"]);
			sample.instructions = (string)ex["instructions"];
			
			samples.Add(sample);
		}
		
		GameObject exercise = NGUITools.AddChild(this.gameObject, exerciseSorting);
		exercise.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
	  	NGUITools.AdjustDepth(exercise, 200);
		
		ExerciseSorting script =  exercise.GetComponent<ExerciseSorting>();
		NGUITools.SetActive(exercise, true); 
		script.Init(samples, this.gameObject, samples[0].showinstructions, true, iconCenter, iconLeft, iconRight);  
		Vector3 position = new Vector3(500, 0, 0);
		exercise.transform.localPosition = position;
 
		return exercise;
	}  
	
	/// <summary>
	/// Letter sorting and word sorting both tag their samples with type code 2. They differ only in
	/// the prefab and the view component used.
	/// </summary>
	GameObject LaunchExerciseSortingLetters(IList data, string iconCenter, string iconLeft, string iconRight)
	{
		List<ExerciseData> samples = new List<ExerciseData>();
		
		for(int i = 0; i < data.Count; i++)
		{
			IDictionary ex = (IDictionary)data[i];
			ExerciseData sample = new ExerciseData();
			
	        sample.type = 2;
	        sample.status = 1;
	        sample.title = (string) ex["title"];
			
			// Options
			sample.data = (IList) ex["options"];
			
	        sample.audio = (string)ex["audio"];
	        sample.showinstructions = System.Convert.ToBoolean(ex["showInstructions"]);
			sample.instructions = (string)ex["instructions"];
			
			samples.Add(sample);
		}
		
		GameObject exercise = NGUITools.AddChild(this.gameObject, exerciseSortingLetters);
		exercise.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
	  	NGUITools.AdjustDepth(exercise, 200);
		ExerciseSortingLetters script =  exercise.GetComponent<ExerciseSortingLetters>();
		NGUITools.SetActive(exercise, true); 
		script.Init(samples, this.gameObject, samples[0].showinstructions, true, iconCenter, iconLeft, iconRight);  
		Vector3 position = new Vector3(500, 0, 0);
		exercise.transform.localPosition = position;
		
		return exercise;
	}  
	
	GameObject LaunchExerciseSortingWords(IList data, string iconCenter, string iconLeft, string iconRight)
	{
		List<ExerciseData> samples = new List<ExerciseData>();
		
		for(int i = 0; i < data.Count; i++)
		{
			IDictionary ex = (IDictionary)data[i];
			ExerciseData sample = new ExerciseData();
			
	        sample.type = 2;
	        sample.status = 1;
	        sample.title = (string) ex["title"];
			
			// Options
			sample.data = (IList) ex["options"];
			
	        sample.audio = (string)ex["audio"];
	        sample.showinstructions = System.Convert.ToBoolean(ex["showInstructions"]);
			sample.instructions = (string)ex["instructions"];
			
			samples.Add(sample);
		}
		
		GameObject exercise = NGUITools.AddChild(this.gameObject, exerciseSortingWords);
		exercise.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
	  	NGUITools.AdjustDepth(exercise, 200);
		ExerciseSortingWords script =  exercise.GetComponent<ExerciseSortingWords>();
		NGUITools.SetActive(exercise, true); 
		script.Init(samples, this.gameObject, samples[0].showinstructions, true, iconCenter, iconLeft, iconRight);  
		Vector3 position = new Vector3(500, 0, 0);
		exercise.transform.localPosition = position;
		
		return exercise;
	}  
	#endregion
	
	/// <summary>
	/// Marks the selected exercise done, both in the mission data and in its selector, posts the
	/// progress, and then advances. selectedExercise must still point at the exercise that was
	/// launched.
	/// </summary>
	public void OnFinishExercise(MissionAction.FinishExerciseResult result)
	{
		bool isDonePerfectly = result.donePerfectly;
		mission.exerciseList[selectedExercise].isDone = true;
		exerciseList[selectedExercise].SetCompleted();
		
		// The server receives the player, course, activity and mission IDs, plus the finished
		// exercise's ID.
		IDictionary param = new Dictionary<string, object>();
		param.Add("user_id", User.GetPlayerID());
		param.Add("course_id", User.GetCourseID());
		param.Add("activity_id", mission.activityId);
		param.Add("mission_id", mission.missionId);
		param.Add("homework_done", mission.exerciseList[selectedExercise].exerciseID);
		Server.PostMissionProgress(param);
		
		// The Count test runs first, so index selectedExercise + 1 is never read past the end. A
		// zero-scale next cell is padding, which means no real exercise follows.
		if(selectedExercise + 1 == exerciseList.Count ||
			exerciseList[selectedExercise + 1].transform.localScale.x == 0)
		{
			// All exercises done (not necessarily all perfect)
			tabMission.CompletedExercises();
			// Only the first star pair is switched, in step with the single exercise star that
			// CompletedExercises records.
			starList[0].SetActive(false);
			starList[1].SetActive(true);
			// Re-selecting the same index launches the finished exercise again.
			SelectExercise(selectedExercise);
		}
		else
		{
			// The next selector is unlocked before SelectExercise highlights and launches it.
			exerciseList[selectedExercise + 1].SetUnlocked();
			SelectExercise(selectedExercise + 1);
		}
	}
}
