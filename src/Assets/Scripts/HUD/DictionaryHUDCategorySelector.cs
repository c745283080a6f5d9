/*
 * A category button in a dictionary tab. Initialize stores its owning tab, its index and its
 * category text, and a press asks the owning tab to select that index.
 */
using UnityEngine;

public class DictionaryHUDCategorySelector : MonoBehaviour 
{
	public GameObject background;
	public GameObject backgroundShadow;
	public UILabel textLabel;
	private DictionaryHUDTabCategory tabCategory;
	private int index;
	private string category;
	
	public string Category {
		get {
			return category;
		}
	}
	
	public void Initialize(DictionaryHUDTabCategory tabCategory, string category, int index, int column) 
	{
		this.tabCategory = tabCategory;
		this.index = index;
		this.category = category;
		
		textLabel.text = category;
		
		// Odd columns mirror the background and its shadow horizontally.
		if (column % 2 == 1) {
			background.transform.localScale = new Vector3(-1f, 1f, 1f);
			backgroundShadow.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
	}
	
	public void OnButtonPressed() 
	{
		tabCategory.SelectCategory(index);
	}
}
