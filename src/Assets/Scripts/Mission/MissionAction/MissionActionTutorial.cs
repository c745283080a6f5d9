/*
 * Opens a tutorial screen chosen by a keyword. Set turns the first data entry into a numeric id.
 * StartAction instantiates the prefab and passes this action's object and that id to
 * ActionTutorial.
 */
using UnityEngine;
using System.Collections;

public class MissionActionTutorial : MissionAction {
    private GameObject tutorialPrefab;

    private GameObject attachPanel;
    private int id;
    
    public MissionActionTutorial() {
    }

    public void Set(IList data, GameObject tutorialPrefab) {
        string text =(string) data[0];
        // "name" gives 0, "sex" 1 and "language" 2. Any other text leaves id unchanged, which is 0
        // on a fresh instance.
        if (text == "name")
        {
            id = 0;
        }
        if (text == "sex")
        {
            id = 1;
        }
        if (text == "language")
        {
            id = 2;
        }
        this.tutorialPrefab = tutorialPrefab;
    }
    public void StartAction() {
        GameObject tutorial = (GameObject)Instantiate(tutorialPrefab);
        tutorial.GetComponent<ActionTutorial>().Init(gameObject, id);
    }

}
