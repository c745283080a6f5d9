/*
 * Plain data holder for one roll-exercise question, with every field set by its constructor.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExerciseRollQuestion
{

	public bool showinstructions;
	public string title;
	public string instructions;
	public List<List<string>> answers;

	/// <summary>
	/// Instructions are shown unless false is passed as the last argument.
	/// </summary>
	public ExerciseRollQuestion(string title, string instructions, List<List<string>> answers, bool showinstructions = true)
	{
		this.title= title;
		this.instructions = instructions;
		this.answers = answers;
		this.showinstructions = showinstructions;
	}
		
}
