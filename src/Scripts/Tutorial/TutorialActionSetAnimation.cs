/*
 * Sets a body animation or a facial expression on a character found by tag, then finishes. The
 * parameters are the tag, an animation name and a bool that is stored in loop. The name is mapped
 * either to an AnimationStateMachineMec state or to an ExpresionsStatemachine state. The expresion
 * flag then decides which CharacterAnimatorMecanim setter receives the chosen value.
 */
using UnityEngine;
using System.Collections;

public class TutorialActionSetAnimation : TutorialAction {
	private GameObject character;
    private string animationName;
    private bool loop;
    private bool finish;
    
    bool expresion;

    public override void StartAction(IList parameters)
    {
        Debug.Log("<color=green>SetAnimation Start Action</color>");

        // Too few parameters, or a character that cannot be found, returns without calling
        // OnFinish, so the tutorial stays at this step.
        if (parameters.Count < 3)
        {
            Debug.LogError("Número de parámetros de la acción incorrecto");
            return;
        }
        
        // parameters[0] is a tag, not an object name; the first object found with that tag is
        // used.
        character = GameObject.FindGameObjectWithTag((string)(parameters[0]));

        animationName = (string)(parameters[1]);
        loop = (bool)(parameters[2]);

        if (character == null)
        {
            Debug.LogError("Character not found!");
            return;
        }
        
        // Reset before the switch; only the expresion_ cases set it to true.
        expresion = false;

        if ((character != null) && (animationName != null))
        {
        }
        else
        {
            Debug.LogError("Error in set animation action!");
            return;
        }

		// Both start at NONE; the switch sets at most one of them.
		AnimationStateMachineMec stateMec = AnimationStateMachineMec.NONE;
		ExpresionsStatemachine stateExprs = ExpresionsStatemachine.NONE;
		
        // An unrecognised name leaves both at NONE with expresion false, so
        // SetAnimationState(NONE) is sent. e.g. "speech_start" sends TALK_START, while
        // "expresion_happy" sends CELEBRATE through SetExpresionState.
        switch(animationName)
        {
            case "phonecall_start":
				stateMec = AnimationStateMachineMec.PHONE_START;
                break;
            case "phonecall_stop":
				stateMec = AnimationStateMachineMec.PHONE_STOP;
                break;
            case "speech_start":
				stateMec = AnimationStateMachineMec.TALK_START;
                break;
            case "speech_stop":
				stateMec = AnimationStateMachineMec.TALK_STOP;
                break;
            case "sit_down":
				stateMec = AnimationStateMachineMec.SIT_DOWN;
                break;
            case "sit_up":
				stateMec = AnimationStateMachineMec.SIT_UP;
                break;
            case "expresion_sad":
				stateExprs = ExpresionsStatemachine.SAD;
				expresion = true;
                break;
            case "expresion_happy":
				stateExprs = ExpresionsStatemachine.CELEBRATE;
                expresion = true;
                break;
            case "expresion_laugh":
				stateExprs = ExpresionsStatemachine.LAUGH;
                expresion = true;
                break;
            case "expresion_confused":
				stateExprs = ExpresionsStatemachine.CONFUSION;
                expresion = true;
                break;
            case "expresion_angry":
				stateExprs = ExpresionsStatemachine.ANGRY;
                expresion = true;
                break;
            case "expresion_surprise":
				stateExprs = ExpresionsStatemachine.SURPRISE;
                expresion = true;
                break;
            case "expresion_shame":
				stateExprs = ExpresionsStatemachine.SHAME;
                expresion = true;
                break;
        }

        // With no CharacterAnimatorMecanim on the character nothing is set, but the step still
        // finishes.
        if (character.GetComponent<CharacterAnimatorMecanim>() != null)
        {
        	if(!expresion)
			{
				character.GetComponent<CharacterAnimatorMecanim>().SetAnimationState(stateMec);
			}
			else
			{
				character.GetComponent<CharacterAnimatorMecanim>().SetExpresionState(stateExprs, false);
			}
        }

        OnFinish();
    }
}
