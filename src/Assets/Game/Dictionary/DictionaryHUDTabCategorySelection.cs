/*
 * Keeps a reference to the category tab given to Initialize; Clear does nothing.
 */
using UnityEngine;

public class DictionaryHUDTabCategorySelection : MonoBehaviour
{
    private DictionaryHUDTabCategory    categoryTab;
    
    public void Clear()
    {
    }
    
    public void Initialize(DictionaryHUDTabCategory categoryTab)
    {
        Clear();
        
        this.categoryTab = categoryTab;
    }
}
