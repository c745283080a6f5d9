/*
 * A ScriptableObject asset describing one character appearance: two thumbnail sprites, a
 * subcategory string, skin, eye and lip colors, and a list of slot entries. init fills that list
 * with twenty-six entries, each built from a slot name and an empty string.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterAppareanceSet : ScriptableObject 
{
	public Sprite thumbnail;
	public Sprite thumbnailGirl;
	public string subcategory;
	[SerializeField]
	public Color32 skinColor;
	public Color32 eyeColor;
	public Color32 lipColor;
	
	/// <summary>
	/// Starts empty, and init appends without clearing, so calling init twice leaves every slot
	/// name in the list twice.
	/// </summary>
	public List<AppareanceSetDict> slots = new List<AppareanceSetDict>();
	
	public void init()
	{
		slots.Add(new AppareanceSetDict("footL",string.Empty));
		slots.Add(new AppareanceSetDict("kneeL",string.Empty));
		slots.Add(new AppareanceSetDict("footUpL",string.Empty));
		slots.Add(new AppareanceSetDict("hipL",string.Empty));
		slots.Add(new AppareanceSetDict("eyelashL",string.Empty));
		slots.Add(new AppareanceSetDict("elbowL",string.Empty));
		slots.Add(new AppareanceSetDict("shoulderL",string.Empty));
			
		slots.Add(new AppareanceSetDict("footR",string.Empty));
		slots.Add(new AppareanceSetDict("kneeR",string.Empty));
		slots.Add(new AppareanceSetDict("footUpR",string.Empty));
		slots.Add(new AppareanceSetDict("hipR",string.Empty));
		slots.Add(new AppareanceSetDict("eyelashR",string.Empty));
		slots.Add(new AppareanceSetDict("elbowR",string.Empty));
		slots.Add(new AppareanceSetDict("shoulderR",string.Empty));
			
		// Names ending in B and F form back and front pairs for pelvis, beard and hair.
		slots.Add(new AppareanceSetDict("pelvisB",string.Empty));
		slots.Add(new AppareanceSetDict("beardB",string.Empty));
		slots.Add(new AppareanceSetDict("hairB",string.Empty));
			
		slots.Add(new AppareanceSetDict("pelvisF",string.Empty));
		slots.Add(new AppareanceSetDict("beardF",string.Empty));
		slots.Add(new AppareanceSetDict("hairF",string.Empty));
			
		slots.Add(new AppareanceSetDict("glasses",string.Empty));
			
		slots.Add(new AppareanceSetDict("hat",string.Empty));
			
		slots.Add(new AppareanceSetDict("nose",string.Empty));
			
		slots.Add(new AppareanceSetDict("torso",string.Empty));
		slots.Add(new AppareanceSetDict("torsocomplement",string.Empty));
		slots.Add(new AppareanceSetDict("handcomplement",string.Empty));
	}
	
}
