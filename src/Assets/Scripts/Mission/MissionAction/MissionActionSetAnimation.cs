/*
 * Plays a named animation or facial expression on a scene character through its
 * CharacterAnimatorMecanim component. Set looks up the character and stores the animation name.
 * StartAction maps that name to a state and applies it, then sets a flag that the next Update uses
 * to call OnFinish once. If Set or StartAction finds bad input, it logs an error and returns, and
 * the action never calls OnFinish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionActionSetAnimation : MissionAction {
	
	private GameObject character;
	private string animationName;
	private bool loop;
	private bool finish;
	private bool expresion;
	
	public void Set(IList data) {
		
		// With fewer than three elements, nothing is assigned, so character stays null and
		// StartAction later logs an error and returns.
		if (data.Count < 3) {
			Debug.LogError("Número de parámetros de la acción incorrecto");
			return;
		}

		character = missionScene.interactiveObjects[(string)data[0]];
		animationName = (string)data[1];
		// The third element is unboxed with (bool), so it must be a real boolean.
		loop = (bool)data[2];

	}
	
	/// <summary>
	/// Inicia la accion y la marca como finalizada al terminar.
	/// </summary>
	public void StartAction() {

		// Reset on every start so that an expression chosen on an earlier run does not carry over.
		expresion = false;

		if (character == null ||  animationName == null) {
			Debug.LogError("Error in set animation action!");
			return;
		}
		NPCAnimationStateMachine state = NPCAnimationStateMachine.NONE;
		AnimationStateMachineMec state_mec = AnimationStateMachineMec.NONE;
		ExpresionsStatemachine state_exp_mec = ExpresionsStatemachine.NONE;

		// A name matching no case leaves state_mec as NONE and expresion false, so
		// SetAnimationState(NONE) is called. Names starting with "expresion_" choose an expression
		// state instead of a body animation.
		switch (animationName) {
		case "phonecall_start":
			state_mec = AnimationStateMachineMec.PHONE_START;
			break;
		case "phonecall_stop":
			state_mec = AnimationStateMachineMec.PHONE_STOP;	
			break;

		case "speech_start":
			state_mec = AnimationStateMachineMec.TALK_START;
			break;
		case "speech_stop":
			state_mec = AnimationStateMachineMec.TALK_STOP;
			break;

		case "sit_down":
			state_mec = AnimationStateMachineMec.SIT_DOWN;
			break;
		case "freak_out":
			state_mec = AnimationStateMachineMec.FREAK_OUT;
			break;
		case "angry":
			state_mec = AnimationStateMachineMec.ANGRY;
			break;
		case "confusion":
			state_mec = AnimationStateMachineMec.CONFUSION;
			break;
		case "laugh":
			state_mec = AnimationStateMachineMec.LAUGH;
			break;
		case "sad":
			state_mec = AnimationStateMachineMec.SAD;
			break;
		case "sleep":
			state_mec = AnimationStateMachineMec.SLEEP;
			break;
		case "love":
			state_mec = AnimationStateMachineMec.LOVE;
			break;
		case "malice":
			state_mec = AnimationStateMachineMec.MALICE;
			break;
		case "surprise":
			state_mec = AnimationStateMachineMec.SURPRISE;
			break;
		case "shame":
			state_mec = AnimationStateMachineMec.SHAME;
			break;

		//Expresiones
		case "expresion_sad":
			state_exp_mec = ExpresionsStatemachine.SAD;
			expresion = true;
			break;
		case "expresion_happy":
			state_exp_mec = ExpresionsStatemachine.CELEBRATE;
			expresion = true;
			break;
		case "expresion_laugh":
			state_exp_mec = ExpresionsStatemachine.LAUGH;
			expresion = true;
			break;
		case "expresion_confused":
			state_exp_mec = ExpresionsStatemachine.CONFUSION;
			expresion = true;
			break;
		case "expresion_angry":
			state_exp_mec = ExpresionsStatemachine.ANGRY;
			expresion = true;
			break;
		case "expresion_surprise":
			state_exp_mec = ExpresionsStatemachine.SURPRISE;
			expresion = true;
			break;
		case "expresion_shame":
			state_exp_mec = ExpresionsStatemachine.SHAME;
			expresion = true;
			break;
		}

		// A character without CharacterAnimatorMecanim gets no animation, but the action still
		// finishes.
		if (character.GetComponent<CharacterAnimatorMecanim>() != null) {
			if (!expresion) {
				character.GetComponent<CharacterAnimatorMecanim>().SetAnimationState(state_mec);
			} else {
				// The second argument is always false for expressions started from this action.
				character.GetComponent<CharacterAnimatorMecanim>().SetExpresionState(state_exp_mec, false);
			}
		}
		
		// OnFinish is deferred to Update. The early returns above skip this line, so failed starts
		// never finish.
		finish = true;
	}
	
	/// <summary>
	/// Actualiza la accion durante su ejecucion.
	/// </summary>
	void Update() {
		
		if (finish) {
			finish = false;
			OnFinish();
		}
	}
}
