/*
 * Draws one numbered tile in the mission exercise grid and opens that exercise when it is clicked.
 * Init sets the tile's number and alternating background from its position among its siblings,
 * then its type icon and status look. Locked tiles have their collider turned off, so only
 * unlocked or done exercises can be started.
 */
using UnityEngine;

public class MissionExercisesEntry : MonoBehaviour 
{
    public UISprite sprite;
    public UISprite tickIcon;    
    public UILabel indexLabel;
    
    public UISprite backgroundSprite;
    public UISprite badgeSprite;
    
    private bool inited;
    
    private MissionExercises parentMissionExercises;
    private ExerciseData exerciseData;
    private int exerciseIndex;
    
    /// <summary>
    /// Digits placed at the end of the background sprite name, alternating between even and odd
    /// positions.
    /// </summary>
    private int[] backgroundIndexes = new int[2] { 1, 2 };
 
    /// <summary>
    /// Indexed by ExerciseData.type. Entry 6 is empty, so a type 6 tile would get no sprite name.
    /// </summary>
    private string[] exercisetypeSpriteNames = new string[9] {  
        "hud_exercises_rodillo_icon_on", 
        "hud_exercises_select_icon_on", 
        "hud_exercises_ordena_icon_on",
        "hud_exercises_ordena_icon_on",
        "hud_exercises_detectaerror_icon_on",
        "hud_exercises_truefalse_icon_on",
        string.Empty,
        "hud_exercises_select_icon_on",
        "hud_exercises_ordena_icon_on"
    };

    public void Init(ExerciseData exerciseData, MissionExercises parentMissionExercises)
    {
        this.exerciseData = exerciseData;
        
        this.SetLabelAndBackground();
        this.SetSprite();
        this.SetStatus();
        
        // Stored last; OnClick is the only code that reads it.
        this.parentMissionExercises = parentMissionExercises;
    }
    
    private void SetSprite()
    {
        if (this.sprite != null)
        {
            // Locked tiles keep the icon that the prefab already has.
            if(exerciseData.status == ExerciseData.ExerciseStatus.locked)
                return;
                
            string _sprite = exercisetypeSpriteNames[exerciseData.type];
            
            if(exerciseData.status == ExerciseData.ExerciseStatus.done)
                _sprite = _sprite.Replace("_on","_off");

            this.sprite.spriteName = _sprite;
            this.sprite.MakePixelPerfect();
        }
    }

    private void SetLabelAndBackground()
    {
        for (int i = 0; i < this.transform.parent.childCount; i++)
        {
            if(this.transform.parent.GetChild(i)==this.transform)
            {
                this.exerciseIndex = i;
                this.indexLabel.text = "" + (i+1);
                string backString = backgroundSprite.spriteName;
                // The last character of the current name is replaced, so the prefab's name must
                // end in a single background digit.
                backString = backString.Substring(0,backString.Length -1);
                    if (i % 2 == 0)
                        backString += "" + this.backgroundIndexes[0];
                    else
                        backString += "" + this.backgroundIndexes[1];
                this.backgroundSprite.spriteName = backString;
                
                // Tiles are mirrored in pairs: positions 2, 3, 6 and 7 are flipped, and positions
                // 0, 1, 4 and 5 are not. For example, i = 3 gives 3/2 = 1, which is odd, so that
                // tile is flipped.
                if ((i / 2) % 2 != 0)
                {
                    this.backgroundSprite.transform.localScale = new Vector3(-1,1,1);
                }
                
                break;
            }
        }
    }
    
    
    public void SetStatus()
    {
        Color baseBGSpriteColor = this.backgroundSprite.color;
        Color baseBadgeSpriteColor = this.badgeSprite.color;

        switch(exerciseData.status)// NOT-SOLVED = 0, STARTED = 1, SOLVED = 2
        {
            case ExerciseData.ExerciseStatus.locked:
            case ExerciseData.ExerciseStatus.unlocked:
                NGUITools.SetActive(this.tickIcon.gameObject, false);
                
                baseBGSpriteColor.a = 1;
                this.backgroundSprite.color = baseBGSpriteColor;
                
                baseBadgeSpriteColor.a = 1;
                this.badgeSprite.color = baseBadgeSpriteColor;
                
                break;
            
            case ExerciseData.ExerciseStatus.done:
                NGUITools.SetActive(this.tickIcon.gameObject, true);
                
                baseBGSpriteColor.a = 0.5f;
                this.backgroundSprite.color = baseBGSpriteColor;
                
                baseBadgeSpriteColor.a = 0.5f;
                this.badgeSprite.color = baseBadgeSpriteColor;
                break;
            
            default:
            break;
        }

        // Locked tiles get no clicks, so OnClick cannot start them.
        this.GetComponent<Collider>().enabled = (exerciseData.status != ExerciseData.ExerciseStatus.locked);

        this.inited = true;
    }
    
    public void OnClick()
    {
        // The index comes from the tile's position in the grid, which matches its position in the
        // exercise list that built the grid.
        this.parentMissionExercises.StartExerciseQueue(exerciseIndex);
    }
}
