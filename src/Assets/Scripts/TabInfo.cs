using UnityEngine;

// A category tab of the furniture shop: the subcategory it lists ("none" lists all).
public class TabInfo : MonoBehaviour
{
	public string subcategory = "none";

	public string GetSubcategory()
	{
		return subcategory;
	}
}
