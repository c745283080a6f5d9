/*
 * Dresses and tints a layered character: it toggles which child of each named body slot is active
 * and recolors the skin, pupil and lip renderers. Init runs once from Awake. It gathers the
 * renderers by name prefix, maps slot names to the inspector Transforms and loads every
 * CharacterAppareanceSet from Resources. All slot changes go through SetAppareance. The id-based
 * methods find sets whose asset names start with a four-digit zero-padded id and apply them in
 * order, so a later set overrides an earlier one slot by slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CharacterAppareance : MonoBehaviour 
{
	public Color32 skinColor;
	public Color32 lipColor;
	public Color32 eyeColor;
	
	public Transform footL;
	public Transform kneeL;
	public Transform footUpL;
	public Transform hipL;
	public Transform eyelashL;
	public Transform elbowL;
	public Transform shoulderL;
	
	public Transform footR;
	public Transform kneeR;
	public Transform footUpR;
	public Transform hipR;
	public Transform eyelashR;
	public Transform elbowR;
	public Transform shoulderR;
	
	public Transform pelvisB;
	public Transform beardB;
	public Transform hairB;
	
	public Transform pelvisF;
	public Transform beardF;
	public Transform hairF;
	
	public Transform glasses;
	
	public Transform hat;
	
	public Transform nose;
	
	public Transform torso;
	public Transform torsocomplement;
	public Transform handcomplement;
	
	/// <summary>
	/// Filled by Init from each renderer's GameObject name, compared case-insensitively: "sk_" for
	/// skin, "pup_" for eyes and "lip_" for lips; UpdateTints recolors each list.
	/// </summary>
	private List<Renderer> skinSlots = new List<Renderer>();
	private List<Renderer> EyeSlots = new List<Renderer>();
	private List<Renderer> LipSlots = new List<Renderer>();
	
	/// <summary>
	/// Maps the slot names used in CharacterAppareanceSet entries to the inspector Transforms; a
	/// set entry whose SlotName is not a key here makes SetAppareance throw KeyNotFoundException.
	/// </summary>
	private Dictionary<string, Transform> slots = new Dictionary<string, Transform>();

	private CharacterAppareanceSet[] appareanceData;
	/// <summary>
	/// An all-zero color marks a set color as unspecified, so SetAppareance keeps the current tint.
	/// </summary>
	private Color32 blankColor = new Color32(0,0,0,0);
	
	private bool Inited;
	
	private void Awake()
	{
		Init();
	}
	
	public void Init()
	{
		// The guard keeps the dictionary keys from being added twice, since a second Add of the
		// same key would throw.
		if(!Inited)
		{
			// Passing true includes inactive children, so renderers under variants that are
			// currently hidden are still collected.
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		
		    foreach (Renderer renderer in renderers)
			{			
				if(renderer.gameObject.name.ToLower().StartsWith("sk_"))
				{
					skinSlots.Add(renderer);
				}
				
				if(renderer.gameObject.name.ToLower().StartsWith("pup_"))
				{
					EyeSlots.Add(renderer);
				}
				
				if(renderer.gameObject.name.ToLower().StartsWith("lip_"))
				{
					LipSlots.Add(renderer);
				}
		    }
			
			slots.Add("footL", footL);
			slots.Add("kneeL", kneeL);
			slots.Add("footUpL", footUpL);
			slots.Add("hipL", hipL);
			slots.Add("eyelashL", eyelashL);
			slots.Add("elbowL", elbowL);
			slots.Add("shoulderL", shoulderL);
			
			slots.Add("footR", footR);
			slots.Add("kneeR", kneeR);
			slots.Add("footUpR", footUpR);
			slots.Add("hipR", hipR);
			slots.Add("eyelashR", eyelashR);
			slots.Add("elbowR", elbowR);
			slots.Add("shoulderR", shoulderR);
			
			slots.Add("pelvisB", pelvisB);
			slots.Add("beardB", beardB);
			slots.Add("hairB", hairB);
			
			slots.Add("pelvisF", pelvisF);
			slots.Add("beardF", beardF);
			slots.Add("hairF", hairF);
			
			slots.Add("glasses", glasses);
			
			slots.Add("hat", hat);
			
			slots.Add("nose", nose);
			
			slots.Add("torso", torso);
			slots.Add("torsocomplement", torsocomplement);
			slots.Add("handcomplement", handcomplement);
			
			// Loads every CharacterAppareanceSet asset from the CharacterAppareances folder under
			// Resources; the id lookups below search this array by asset name.
			appareanceData = Resources.LoadAll<CharacterAppareanceSet>("CharacterAppareances");
			
			skinColor = new Color32(246,203,143,255);
			eyeColor = Color.black;
			lipColor = new Color32(230,130,102,255);
			
			UpdateTints();
			
			Inited = true;
		}
	}
	
	
	public void SetAppareance(CharacterAppareanceSet appareanceSet)
	{
		List<AppareanceSetDict> setOfSlots = appareanceSet.slots;
		
		for(int i = 0; i < setOfSlots.Count; i++)
		{	
			
			// An empty SlotValue leaves that slot untouched; ClearBodyAppaerance relies on this to
			// skip chosen slots.
			if(setOfSlots[i].SlotValue.Length < 1)
				continue;
			
			Transform currentSlot = slots[setOfSlots[i].SlotName];
			
			if(currentSlot != null)
			{
				foreach (Transform child in currentSlot.transform) 
				{
					// Only the child whose name equals SlotValue and any child named "none" end up
					// active; for SlotValue "A", children "A" and "none" are shown and every other
					// child is hidden.
					if(child.gameObject.name == setOfSlots[i].SlotValue)
					{
						child.gameObject.SetActive(true);
					}
					else if(child.gameObject.name == "none")
					{
						child.gameObject.SetActive(true);
					}
					else
					{
						child.gameObject.SetActive(false);
					}
				}
			
			}
		}
		
		bool updateThings = false;
		
		// A color is copied only when it differs from blankColor, so a set can change slots
		// without resetting tints, and the renderers are recolored only if at least one color was
		// copied.
		if(!appareanceSet.skinColor.Equals(blankColor))
				{
					skinColor = appareanceSet.skinColor;
					updateThings = true;
				}
				if(!appareanceSet.eyeColor.Equals(blankColor))
				{
					eyeColor = appareanceSet.eyeColor;
					updateThings = true;
				}
				if(!appareanceSet.lipColor.Equals(blankColor))
				{
					lipColor = appareanceSet.lipColor;
					updateThings = true;
				}
				
				if (updateThings)
				{
					UpdateTints();	
				}
		
	}
	
	/// <summary>
	/// Uses the first loaded set whose name starts with the id padded to four digits; for example,
	/// id 7 matches a name beginning "0007".
	/// </summary>
	public void SetAppaeranceById(int id)
	{
		CharacterAppareanceSet selectedSet = null;
		for(int i = 0; i < appareanceData.Length; i++)
		{			
			if(appareanceData[i].name.StartsWith(id.ToString("0000")))
			{	
				selectedSet = appareanceData[i];
				break;
			}
		}
		SetAppareance(selectedSet);
	}
	
	
	void Start()
	{	
		
	}
	
	/// <summary>
	/// Assigning through Renderer.material gives each renderer its own material instance in Unity,
	/// so the tint changes only this character's renderers and not the shared asset.
	/// </summary>
	public void UpdateTints()
	{
		foreach (Renderer skin in skinSlots)
		{
			skin.material.color = skinColor;
		}
		foreach (Renderer eyes in EyeSlots)
		{
			eyes.material.color = eyeColor;
		}
		foreach (Renderer lips in LipSlots)
		{
			lips.material.color = lipColor;
		}
	}
	
	/// <summary>
	/// Applies each stored id in order, using the first set whose name starts with that four-digit
	/// id; an id with no matching set is skipped.
	/// </summary>
	public void SetPlayerAppareance()
	{
		List<int> toPut = User.GetAppareanceSet();
		if(toPut.Count>0)
		{

			for(int i = 0; i < toPut.Count; i++)
			{
				for(int j = 0; j < (appareanceData.Length); j++)
				{
					if(appareanceData[j].name.StartsWith(toPut[i].ToString("0000")))
					{	
						SetAppareance(appareanceData[j]);
						break;
					}
				}
			}
		}
	}
	
	public void SetPlayerAppareance(List<int> appareanceIds)
	{
		if(appareanceIds.Count>0)
		{

			for(int i = 0; i < appareanceIds.Count; i++)
			{
				for(int j = 0; j < (appareanceData.Length); j++)
				{
					if(appareanceData[j].name.StartsWith(appareanceIds[i].ToString("0000")))
					{	
						SetAppareance(appareanceData[j]);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Clears the subcategory appaerance of the player.
	/// </summary>
	/// <returns>
	/// Returns the player's appareance list without the appareances of the given subcategory.
	/// </returns>
	/// <param name='subcategory'>
	/// Value of subcategory to remove (beard, pants, shirt, etc).
	/// </param>
	/// <param name='appaeranceClearer'>
	/// Id of the appareance applied to clear the slots (naked equivalent).
	/// </param>
	public List<int> ClearSubcategoryAppaerance(string subcategory, int appaeranceClearer)
	{
		// Scans every loaded set for each stored id. The clearer set is applied whenever the scan
		// reaches it, and an id is dropped when its set has the given subcategory; for example,
		// ids [12, 40] where set 0040 is in that subcategory return [12].
		List<int> toReturn = User.GetAppareanceSet();
		if (toReturn.Count>0)
		{
			for(int i = 0; i < toReturn.Count; i++)
			{
				for(int j = 0; j < (appareanceData.Length); j++)
				{
					if(appareanceData[j].name.StartsWith(appaeranceClearer.ToString("0000")))
					{	
						SetAppareance(appareanceData[j]);
					}
					
					if(appareanceData[j].subcategory == subcategory)
					{	
						if(appareanceData[j].name.StartsWith(toReturn[i].ToString("0000")))
						{	
							// Stepping i back keeps the element that shifts into position i from
							// being skipped.
							toReturn.Remove(toReturn[i]);
							i--;
							break;
						}
					}
				}
			}
		}
		return toReturn;
		
	}
	
	/// <summary>
	/// For each stored id, reapplies its first matching set with thirteen fixed slot indices
	/// blanked, so those slots keep their current variant while the rest of the set is shown again.
	/// </summary>
	public void ClearBodyAppaerance()
	{
		List<int> clothing = User.GetAppareanceSet();
		if (clothing.Count>0)
		{
			for(int i = 0; i < clothing.Count; i++)
			{
				for(int j = 0; j < (appareanceData.Length); j++)
				{
					if(appareanceData[j].name.StartsWith(clothing[i].ToString("0000")))
					{	
						// Saves the values that are about to be blanked; the indices require each
						// set to have at least 23 slot entries, or the indexer throws.
						List<string> bodyTypes = new List<string>();
						bodyTypes.Add(appareanceData[j].slots[0].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[2].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[4].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[7].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[9].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[11].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[15].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[16].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[18].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[19].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[20].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[21].SlotValue);
						bodyTypes.Add(appareanceData[j].slots[22].SlotValue);
						
						appareanceData[j].slots[0].SlotValue = string.Empty;
						appareanceData[j].slots[2].SlotValue = string.Empty;
						appareanceData[j].slots[4].SlotValue = string.Empty;
						appareanceData[j].slots[7].SlotValue = string.Empty;
						appareanceData[j].slots[9].SlotValue = string.Empty;
						appareanceData[j].slots[11].SlotValue = string.Empty;
						appareanceData[j].slots[15].SlotValue = string.Empty;
						appareanceData[j].slots[16].SlotValue = string.Empty;
						appareanceData[j].slots[18].SlotValue = string.Empty;
						appareanceData[j].slots[19].SlotValue = string.Empty;
						appareanceData[j].slots[20].SlotValue = string.Empty;
						appareanceData[j].slots[21].SlotValue = string.Empty;
						appareanceData[j].slots[22].SlotValue = string.Empty;
						
						SetAppareance(appareanceData[j]);
						
						// The values must be restored because these are the same loaded set
						// objects that every later lookup in this class uses; if they stayed
						// blank, later SetAppareance calls would skip those slots.
						appareanceData[j].slots[0].SlotValue = bodyTypes[0];
						appareanceData[j].slots[2].SlotValue = bodyTypes[1];
						appareanceData[j].slots[4].SlotValue = bodyTypes[2];
						appareanceData[j].slots[7].SlotValue = bodyTypes[3];
						appareanceData[j].slots[9].SlotValue = bodyTypes[4];
						appareanceData[j].slots[11].SlotValue = bodyTypes[5];
						appareanceData[j].slots[15].SlotValue = bodyTypes[6];
						appareanceData[j].slots[16].SlotValue = bodyTypes[7];
						appareanceData[j].slots[18].SlotValue = bodyTypes[8];
						appareanceData[j].slots[19].SlotValue = bodyTypes[9];
						appareanceData[j].slots[20].SlotValue = bodyTypes[10];
						appareanceData[j].slots[21].SlotValue = bodyTypes[11];
						appareanceData[j].slots[22].SlotValue = bodyTypes[12];
						
						break;
					}	
				}
			}
			
		}
	}
	
}
