/*
 * Sends a button's expression to the chat HUD and awards 10 experience on every press.
 */
using UnityEngine;

public class ChatHUDExpression : MonoBehaviour {

	public ChatHUD chatHUD;
	public ExpresionsStatemachine expression;

	public void OnExpressionPressed(){
		if(expression == ExpresionsStatemachine.DANCE_01){
			// Integer Random.Range excludes 2, so 0 and 1 each pick one dance at even odds.
			if(Random.Range(0, 2) == 0){
				chatHUD.OnExpressionPressed(ExpresionsStatemachine.DANCE_01);
			}
			else{
				chatHUD.OnExpressionPressed(ExpresionsStatemachine.DANCE_02);		
			}
		}
		else{
			chatHUD.OnExpressionPressed(expression);
		}

        User.AddExperience(10, true);      
	}
}
