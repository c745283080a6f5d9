using UnityEngine;

public class DictionaryHUDTab : MonoBehaviour
{
    protected DictionaryHUDTabSelector tabSelector;
    
    public virtual void Clear()
    {
    }
    
    public virtual void Initialize(DictionaryHUDTabSelector tabSelector)
    {
        Clear();
    }
    
    public virtual void SelectLetter(int index)
    {
    }
    
    public virtual void SelectWord(int index, bool newlyPracticed)
    {
    }
}
