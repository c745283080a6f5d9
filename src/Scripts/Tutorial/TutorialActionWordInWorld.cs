/*
 * Makes a named scene object clickable to unlock a dictionary word. StartAction finds the object
 * and the word, spawns a WordInWorld icon over it and adds a PolygonCollider2D. Update checks left
 * clicks that are not over NGUI and asks Server to unlock the word. The success and failure
 * callbacks are subscribed only while this component is enabled, and both handle the result the
 * same way.
 */
using UnityEngine;
using System.Collections;

public class TutorialActionWordInWorld : TutorialAction
{
    private GameObject clickableObject;
    private GameObject icon;
    private Collider2D col;

    private string wordToUnlock;

    public override void StartAction(IList parameters)
    {
        Debug.Log("<color=green>TutorialActionWordInWorld Start Action</color>");

        clickableObject = GameObject.Find((string)(parameters[0]));
        wordToUnlock = (string)(parameters[1]);

        // A missing object or word finishes at once instead of blocking the tutorial.
        if (clickableObject == null)
        {
            Debug.LogError("Object " + (string)(parameters[0]) + " not found!");
            OnFinish();
            return;
        }

        DictionaryWord word = Singleton<DictionaryManager>.Instance.GetWord(wordToUnlock);
        if(word == null)
        {
            Debug.LogError("Word " + wordToUnlock + " not found!");
            OnFinish();
            return;
        }

        icon = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/WordInWorld", typeof(GameObject)));
        // The icon is anchored at the object's center, raised 0.24 units on y.
        icon.GetComponent<AttachPanelToObject>().Init(clickableObject.transform, AttachPanelToObject.AnchorPointOptions.center, new Vector3(0f, 0.24f, 0));

        // The added collider is what makes the object detectable by the Physics2D point test in
        // Update.
        col = clickableObject.AddComponent<PolygonCollider2D>();

    }

    void Update()
    {
        // Clicks on NGUI widgets are ignored so HUD taps do not count as world clicks.
        if (UICamera.hoveredObject != null)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Collider2D[] objectsUnderMouse = Physics2D.OverlapPointAll(new Vector2(mouse.x, mouse.y));

            // Only the first collider returned at the point is checked, so another collider
            // reported first blocks the click.
            if (objectsUnderMouse.Length > 0 && objectsUnderMouse[0].gameObject == clickableObject)
            {
                Server.UnlockGlossaryWord(wordToUnlock);
            }
        }
    }

    void OnEnable()
    {
        Server.unlockGlossaryWordSuccess += OnUnlockGlossaryWordSuccess;
        Server.unlockGlossaryWordFailed += OnUnlockGlossaryWordFailed;
    }

    void OnDisable()
    {
        Server.unlockGlossaryWordSuccess -= OnUnlockGlossaryWordSuccess;
        Server.unlockGlossaryWordFailed -= OnUnlockGlossaryWordFailed;
    }

    void OnUnlockGlossaryWordSuccess(string result)
    {
        UnlockWord();
    }

    void OnUnlockGlossaryWordFailed(int errorCode, string result)
    {
        // Failure is handled like success, so the word is unlocked locally and the tutorial goes
        // on even when the server call fails.
        UnlockWord();
    }

    /// <summary>
    /// Marks the word unlocked locally, opens the dictionary and removes the icon and the added
    /// collider, then advances the tutorial.
    /// </summary>
    void UnlockWord()
    {
        Singleton<DictionaryManager>.Instance.GetWord(wordToUnlock).locked = false;

        HUDManager.Instance.ShowManagedHUDElements(false);
        HUDManager.Instance.ShowDictionary();

        // Immediate destruction removes the collider in this frame, so later clicks can no longer
        // hit the object.
        DestroyImmediate(col);
        DestroyImmediate(icon.gameObject);

        OnFinish();
    }
}
