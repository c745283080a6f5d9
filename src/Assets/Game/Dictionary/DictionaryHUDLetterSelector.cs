/*
 * Drives one letter button in the dictionary's alphabet strip. Initialize stores the owning tab,
 * the letter and the button's position, paints the selected or unselected palette, and mirrors the
 * background of each odd-positioned button. A press hands the stored index back to the tab through
 * SelectLetter, and the tab then calls SetSelected and SetUnselected to move the highlight.
 */
using UnityEngine;

public class DictionaryHUDLetterSelector : MonoBehaviour
{
    public GameObject background;
    public GameObject backgroundShadow;
    public UILabel   textLabel;
    
    private DictionaryHUDTab tab;
    private int              index;
    private bool             selected;
    
    private string letter;
    
    public string Letter { get { return letter; } }
    
    public void Initialize(DictionaryHUDTab tab, string letter, int index, bool selected)
    {
        this.tab    = tab;
        this.index  = index;
        this.letter = letter;
        
        textLabel.text = letter;
        
        if (selected)
        {
            SetSelected();
        }
        else
        {
            SetUnselected();
        }
        
        // Odd indexes flip the background and its shadow horizontally so neighbouring buttons
        // alternate, e.g. index 3 gets x scale -1 while index 2 keeps the prefab's scale.
        if (index % 2 == 1)
        {
            background.transform.localScale    = new Vector3( -1, 1, 1 );
            backgroundShadow.transform.localScale = new Vector3( -1, 1, 1 );
        }
    }
    
    public void SetSelected()
    {
        selected = true;
        
        background.GetComponent<UISprite>().color = new Color(0.17f, 0.62f, 0.65f);
        
        UIButtonColor buttonColor = background.GetComponent<UIButtonColor>();
        buttonColor.defaultColor = new Color(0.17f, 0.62f, 0.65f);
        buttonColor.hover = new Color(0.12f, 0.50f, 0.49f);
        buttonColor.pressed = new Color(0.08f, 0.31f, 0.32f);
        // Refreshes the shown tint against the new default color set just above; SetUnselected
        // does the same with its own palette.
        buttonColor.OnHover(false);
        
        textLabel.color = new Color(1,1,1);
    }
    
    public void SetUnselected()
    {
        selected = false;
        
        background.GetComponent<UISprite>().color = new Color(0.87f, 0.80f, 0.57f);

        UIButtonColor buttonColor = background.GetComponent<UIButtonColor>();
        buttonColor.defaultColor = new Color(0.87f, 0.80f, 0.57f);
        buttonColor.hover = new Color(0.65f, 0.6f, 0.43f);
        buttonColor.pressed = new Color(0.43f, 0.4f, 0.27f);
        buttonColor.OnHover(false);

        textLabel.color = new Color(0.5f, 0.46f, 0.36f);
    }
    
    public void OnButtonPressed()
    {
        tab.SelectLetter(index);
    }
}
