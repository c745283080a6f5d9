/*
 * Shows a mission's reflexion questions one at a time, with a text field for the player's written
 * answer. Each item in reflexionData is a dictionary with "status", "description" and "redaction";
 * status 2 counts as solved and status 1 marks the current question. SetProgression works out the
 * current question and the progress from those statuses, and SaveReflexion stores the answer,
 * moves status 1 on to the next question, saves the mission and refreshes the view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionReflexion : MonoBehaviour 
{
    public UILabel missionTittle;
    public UILabel reflexionTitle;
    public UILabel reflexionDescription;
    public UILabel progressionLabel;
    public UISprite progressionStar;
    public UILabel InputLabel;
    
    private GameObject listener;
    private MissionData md;
    private int totalExercises;
    private int solvedExercises;
    private int currentExerciseIndex;
    private IDictionary currentReflexionData;
    
    public void Init(MissionData md, GameObject listener)
    {
        missionTittle.text = md.missionName;
        
        this.md = md;
        
        this.listener = listener;
        
        this.SetProgression();
    }
    
    private void SetProgression()
    {
        this.totalExercises = (md.reflexionData.Count);
        this.solvedExercises = 0;
        for (int i = 0; i < totalExercises; i++)
        {          
            IDictionary r = (IDictionary)md.reflexionData[i];
            if(System.Convert.ToInt32(r["status"]) == 2)
                this.solvedExercises++;
            else
                if(System.Convert.ToInt32(r["status"]) == 1)
                {
                    this.currentReflexionData = (IDictionary)md.reflexionData [i];
                    this.currentExerciseIndex = i;
                }
        }
        if (solvedExercises == totalExercises)
        {
            // When everything is solved, the last question is shown again so that its saved answer
            // stays visible.
            this.currentExerciseIndex = totalExercises - 1;
            this.currentReflexionData = (IDictionary)md.reflexionData[this.currentExerciseIndex];
        }
        this.progressionLabel.text = "[6b6956]"+ solvedExercises +"[-][b4ac6e]/"+ totalExercises +"[-]";
        if (solvedExercises >= this.totalExercises) {
            this.progressionStar.spriteName = progressionStar.spriteName.Replace("_off", "_on");
            progressionStar.MakePixelPerfect();
        } else {
            this.progressionStar.spriteName = progressionStar.spriteName.Replace("_on", "_off");
            progressionStar.MakePixelPerfect();
            
        }
        this.reflexionDescription.text = (string)currentReflexionData["description"];
        // An answer that is empty, or equal to the localized placeholder, shows the placeholder in
        // the input.
        if((string)currentReflexionData["redaction"] == string.Empty ||
           (string)currentReflexionData["redaction"] == Localization.instance.Get("MissionDiary_Reflexion_TypeHere"))
            this.InputLabel.text = Localization.instance.Get("MissionDiary_Reflexion_TypeHere");
        else
        {
            this.InputLabel.text = (string)currentReflexionData["redaction"];
        }
    }
    
    public void Back()
    {
        AudioManager.Instance.PlayFX("fx_button",0.8f);
        listener.GetComponent<MissionDiary>().ShowMissionsList();
    }
    
    public void SaveReflexion()
    {
        AudioManager.Instance.PlayFX("fx_button",0.8f);
    
        // An untouched placeholder is stored as an empty answer, and the method returns without
        // marking the question solved or saving.
        if(InputLabel.text == Localization.instance.Get("MissionDiary_Reflexion_TypeHere"))
        {
            currentReflexionData["redaction"] = string.Empty;
            return;
        }
        else
            currentReflexionData["redaction"] = InputLabel.text;
        currentReflexionData["status"] = 2;

        md.reflexionData[currentExerciseIndex] = currentReflexionData;
        
        // If more questions remain, the next one becomes current. For example, with 3 questions
        // and 1 solved, 1 + 1 < 3, so index 1 is advanced to 2 and its status is set to 1.
        if((this.solvedExercises + 1) < totalExercises)
        {
            this.currentExerciseIndex++;
            this.currentReflexionData = (IDictionary)md.reflexionData[this.currentExerciseIndex];        
            this.currentReflexionData["status"] = 1;
            
            md.reflexionData[currentExerciseIndex] = currentReflexionData;
        }
        
        // The reflexion star is set only when this save solves the last question.
        if((this.solvedExercises + 1) == totalExercises)
            this.md.starReflexion = 1;
        
        PlayerPrefsSerializer.Save("Mission_" + md.id, md);
        
        // Recounts from the updated statuses, so the counters and the shown question follow the
        // save.
        this.SetProgression();
        
    }
}
