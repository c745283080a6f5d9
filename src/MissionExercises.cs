/*
 * Shows a mission's exercises as a clickable grid and plays them one after another, each in a
 * prefab chosen by the exercise's type. Init rebuilds the grid with one MissionExercisesEntry per
 * exercise; clicking an entry calls StartExerciseQueue, which hides the list and opens that
 * exercise. When an exercise ends, OnFinish marks it done, unlocks the following one, saves the
 * mission to PlayerPrefs and calls StartNextExercise again. currentExerciseIndex,
 * nextExerciseIndex and the solved/total counters are shared state that StartNextExercise sets and
 * OnFinish reads.
 */
using UnityEngine;

public class MissionExercises : MonoBehaviour 
{
    public GameObject infoPanel;
    public UISprite exerciseTypeSprite;
    public UILabel exerciseTypeLabel;
    public UILabel exerciseProgressionLabel;
    public UISprite exerciseProgressionStar;
    public UILabel missionNameLabel;
    public UIGrid exercisesGrid;
    public GameObject exerciseListContainer;
    public GameObject pager;
    public GameObject exerciseContainer;
    /// <summary>
    /// Indexed directly by ExerciseData.type, so the array order must match the type values handled
    /// in StartNextExercise.
    /// </summary>
    public GameObject[] exercisesPrefabs;

    /// <summary>
    /// Resources path of the grid entry prefab; that prefab must carry a MissionExercisesEntry
    /// component.
    /// </summary>
    public string entryPrefabPath = string.Empty;

    private GameObject listener;
    private MissionData md;
    
    private int totalExercises;
    private int solvedExercises;
    private int currentExerciseIndex;
    private int nextExerciseIndex;

    public void Init(MissionData md, GameObject listener)
    {
        missionNameLabel.text = md.missionName;
        
        // DestroyImmediate removes each child at once, so childCount drops during the inner loop
        // and the outer loop ends once the grid is empty.
        while (exercisesGrid.transform.childCount > 0)
        {
            for (int i = exercisesGrid.transform.childCount-1; i >= 0 ; i--)
            {
                DestroyImmediate(exercisesGrid.transform.GetChild(i).gameObject);
            }
        }
        
        this.md = md;
        for (int i = 0; i < md.exercisesData.Count; i++)
        {
            GameObject tmp = Instantiate(Resources.Load(entryPrefabPath)) as GameObject;
            tmp.name = i + "_ExerciseEntry";
            // Each entry is parented before its Init runs, because the entry reads its own
            // position among the grid's children to get its number and background.
            tmp.transform.parent = exercisesGrid.transform;
            tmp.transform.localPosition = Vector3.zero;
            tmp.transform.localScale = Vector3.one;
            MissionExercisesEntry tmpEntry = tmp.GetComponent<MissionExercisesEntry>();
            tmpEntry.Init(md.exercisesData[i],this);
        }
        // Reposition lays the new entries out in the grid; every entry was first placed at the
        // local origin.
        this.exercisesGrid.Reposition();
        this.listener = listener;
    }
    
    public void StartExerciseQueue(int startIndex)
    {
        // The exercise is not opened yet; StartNextExercise copies this into currentExerciseIndex.
        this.nextExerciseIndex = startIndex;
        this.StartNextExercise();
    }
    
    private void StartNextExercise()
    {

        AudioManager.Instance.PlayFX("fx_button",0.8f);
        this.currentExerciseIndex = this.nextExerciseIndex;
        // Past the last exercise nothing happens: the exercise view stays as it was and no new
        // prefab is created.
        if (currentExerciseIndex >= this.md.exercisesData.Count)
        {
            
            return;
        }
        NGUITools.SetActive(this.exerciseListContainer, false);
        NGUITools.SetActive(this.pager, false);
        NGUITools.SetActive(this.exerciseContainer, true);
        NGUITools.SetActive(this.infoPanel, true);
        ExerciseData ed = md.exercisesData[currentExerciseIndex];
        // The type value picks both the prefab and the switch case below.
        int prefabIndex = ed.type;
        GameObject newExercise = Instantiate(this.exercisesPrefabs[prefabIndex]) as GameObject;
        newExercise.name = "CurrentExercise";
        newExercise.transform.parent = exerciseContainer.transform;
        newExercise.transform.localPosition = Vector3.zero;
        newExercise.transform.localScale = Vector3.one;
        
        totalExercises = this.md.exercisesData.Count;
        // The solved count is rebuilt from the stored statuses each time, so OnFinish can rely on
        // it for the exercise now open.
        solvedExercises = 0;
        for (int i = 0; i < totalExercises; i++)
        {
            if(this.md.exercisesData[i].status == ExerciseData.ExerciseStatus.done)
            {
                solvedExercises++;
            }
        }
        // The bracketed hex codes are NGUI colour tags, and "[-]" ends each one.
        exerciseProgressionLabel.text = "[6b6956]"+ solvedExercises +"[-][b4ac6e]/"+ totalExercises +"[-]";
        // The star is switched by swapping "_off" and "_on" in its current sprite name, so that
        // name must contain one of these suffixes.
        if (this.solvedExercises >= totalExercises) {
            exerciseProgressionStar.spriteName = exerciseProgressionStar.spriteName.Replace("_off", "_on");
            exerciseProgressionStar.MakePixelPerfect();
        } else {
            exerciseProgressionStar.spriteName = exerciseProgressionStar.spriteName.Replace("_on", "_off");
            exerciseProgressionStar.MakePixelPerfect();

        }
        
        // Each case passes a one-item list holding only the current exercise and passes this
        // object as the listener, and shows a 1-based number, e.g. index 0 shows "1".
        switch(prefabIndex)
        {
            case ExerciseData.ExerciseType.roll:
                ExerciseRoll exerciseRoll  = newExercise.GetComponent<ExerciseRoll>();
                System.Collections.Generic.List<ExerciseData> edList = new System.Collections.Generic.List<ExerciseData>();
                this.exerciseTypeSprite.spriteName = "hud_exercises_rodillo_icon_on";
                this.exerciseTypeLabel.text = "" + (currentExerciseIndex + 1);
                edList.Add(ed);
                exerciseRoll.Init(edList,this.gameObject,false,true, string.Empty, string.Empty, string.Empty);
            break;
            
            case ExerciseData.ExerciseType.multiselect:
                ExerciseMultiSel exerciseMultiSel  = newExercise.GetComponent<ExerciseMultiSel>();
                System.Collections.Generic.List<ExerciseData> edListMS = new System.Collections.Generic.List<ExerciseData>();
                this.exerciseTypeSprite.spriteName = "hud_exercises_select_icon_on";
                this.exerciseTypeLabel.text = "" + (currentExerciseIndex + 1);
                edListMS.Add(ed);
                exerciseMultiSel.Init(edListMS,this.gameObject,false,true, string.Empty, string.Empty, string.Empty);
            break;
            
            case ExerciseData.ExerciseType.multiselectimage:// Image select
                ExerciseMultiSelImage exerciseMultiSelImage  = newExercise.GetComponent<ExerciseMultiSelImage>();
                System.Collections.Generic.List<ExerciseData> edListMSI = new System.Collections.Generic.List<ExerciseData>();
                this.exerciseTypeSprite.spriteName = "hud_exercises_select_icon_on";
                this.exerciseTypeLabel.text = "" + (currentExerciseIndex + 1);
                edListMSI.Add(ed);
                exerciseMultiSelImage.Init(edListMSI,this.gameObject,false,true, string.Empty, string.Empty, string.Empty);
            break;
            
            case ExerciseData.ExerciseType.sorting:
                ExerciseSorting exerciseSorting  = newExercise.GetComponent<ExerciseSorting>();
                System.Collections.Generic.List<ExerciseData> edListS = new System.Collections.Generic.List<ExerciseData>();
                this.exerciseTypeSprite.spriteName = "hud_exercises_ordena_icon_on";
                this.exerciseTypeLabel.text = "" + (currentExerciseIndex + 1);
                edListS.Add(ed);
                exerciseSorting.Init(edListS,this.gameObject,false,true, string.Empty, string.Empty, string.Empty);
                break;
            
           case ExerciseData.ExerciseType.sortingletters:
                ExerciseSortingLetters exerciseSortingL  = newExercise.GetComponent<ExerciseSortingLetters>();
                System.Collections.Generic.List<ExerciseData> edListSL = new System.Collections.Generic.List<ExerciseData>();
                this.exerciseTypeSprite.spriteName = "hud_exercises_ordena_icon_on";
                this.exerciseTypeLabel.text = "" + (currentExerciseIndex + 1);
                edListSL.Add(ed);
                exerciseSortingL.Init(edListSL,this.gameObject,false,true, string.Empty, string.Empty, string.Empty);
                break;
            
            case ExerciseData.ExerciseType.link:
                ExerciseLink exerciseLink  = newExercise.GetComponent<ExerciseLink>();
                System.Collections.Generic.List<ExerciseData> edListLnk = new System.Collections.Generic.List<ExerciseData>();
                this.exerciseTypeSprite.spriteName = "hud_exercises_ordena_icon_on";
                this.exerciseTypeLabel.text = "" + (currentExerciseIndex + 1);
                edListLnk.Add(ed);
                exerciseLink.Init(edListLnk,this.gameObject,false,true, string.Empty, string.Empty, string.Empty);
                break;
            
            default:
                // An unknown type still leaves the instantiated prefab in place and still advances
                // nextExerciseIndex below.
                Debug.LogError("Exercise type " + prefabIndex + " not recognised!");
            break;
        }
        
        // Set after the exercise opens, so the next call to StartNextExercise moves on by one.
        this.nextExerciseIndex = this.currentExerciseIndex + 1;
    }
    
    public void Back()
    {
        AudioManager.Instance.PlayFX("fx_button",0.8f);
        listener.GetComponent<MissionDiary>().ShowMissionsList();
    }
    
    /// <summary>
    /// The result is ignored; every finished exercise goes through OnFinish in the same way.
    /// </summary>
    public void OnFinishExercise(MissionAction.FinishExerciseResult result)
    {
        OnFinish();
    }

    public void OnFinish()
    {
        // An exercise that was already done adds nothing. For example, with 5 exercises, 2 solved
        // and the current one not done, the count becomes 3.
        int tmpSolvedExercises = solvedExercises + (this.md.exercisesData[currentExerciseIndex].status == ExerciseData.ExerciseStatus.done ? 0 : 1);

        if(tmpSolvedExercises > totalExercises)
            tmpSolvedExercises = totalExercises;

        // The mission's exercise star is set only when this finish brings the count up to the
        // total.
        if(tmpSolvedExercises == totalExercises)
            md.starExercises = 1;

        // This label has no colour tags; StartNextExercise writes the tagged form again when it
        // runs next.
        exerciseProgressionLabel.text = "" + tmpSolvedExercises +"/"+ totalExercises;
        this.md.exercisesData[currentExerciseIndex].status  = ExerciseData.ExerciseStatus.done;
        // The following exercise is unlocked only if it is not already done, so a finished
        // exercise never goes back to unlocked.
        if((this.solvedExercises + 1) < totalExercises && this.md.exercisesData[currentExerciseIndex+1].status != ExerciseData.ExerciseStatus.done)
            this.md.exercisesData[currentExerciseIndex+1].status  = ExerciseData.ExerciseStatus.unlocked;
        
        //	Settings the data to PlayerPrefs
        PlayerPrefsSerializer.Save("Mission_" + md.id, md);

        
        if (tmpSolvedExercises >= totalExercises) {
            exerciseProgressionStar.spriteName = exerciseProgressionStar.spriteName.Replace("_off", "_on");
            exerciseProgressionStar.MakePixelPerfect();
        } 
        else
        {
            exerciseProgressionStar.spriteName = exerciseProgressionStar.spriteName.Replace("_on", "_off");
            exerciseProgressionStar.MakePixelPerfect();
        }
      
        // Moves on to currentExerciseIndex + 1; after the last exercise this call does nothing.
        this.StartNextExercise();
    
    
    }
}
