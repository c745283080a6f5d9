/*
 * Tutorial step that attaches a pointer prefab to a scene object found by a slash-separated name
 * path, then ends after a fixed delay or when the player clicks that object. StartAction reads the
 * parameters and removes any earlier pointer. SetupPointer finds the target and places the
 * pointer, rescheduling itself while the target is missing. Update watches for the click once the
 * target is known, and the step ends through OnFinish, directly or via Invoke.
 */
using UnityEngine;
using System.Collections;

public class TutorialActionPointer : TutorialAction {
    private GameObject parent;
    private GameObject p;

    private bool clickToContinue = false;
    private bool immediate = false;
    private Ray ray;
    private RaycastHit hit;
    /// <summary>
    /// SetupPointer gives up after this many failed searches.
    /// </summary>
    private int retries = 5;

    private string parentName;
    private string position;
    private string text;

    private float offsetX;
    private float offsetY;

    public override void StartAction(IList parameters)
    {
        Debug.Log("<color=green>TutorialActionPointer Start Action</color>");

        // Pointers are renamed "Pointer" when created below, so this removes one placed earlier.
        GameObject oldPointer = GameObject.Find("Pointer");
        if(oldPointer != null)
        {
            Destroy(oldPointer);
        }

        // Parameters are target path, pointer position, text, x offset, y offset, then optional
        // click-to-continue and immediate flags; with fewer than five the step just ends after
        // half a second.
        if(parameters.Count < 5)
        {
            Invoke("OnFinish", 0.5f);
            return;
        }

        parentName = (string)(parameters[0]);
        position = (string)(parameters[1]);
        text = Utils.ParseTokenizedText((string)parameters[2]);

        offsetX = (float)System.Convert.ToDouble(parameters[3]);
        offsetY = (float)System.Convert.ToDouble(parameters[4]);

        if (parameters.Count > 5)
        {
            // These casts need boxed bools; any other type throws.
            clickToContinue = (bool)(parameters[5]);
        }

        if(parameters.Count > 6)
        {
            immediate = (bool)(parameters[6]);
        }

        SetupPointer();
    }

    void SetupPointer()
    {
        //find parent object
        if (parent == null)
        {
            // For "Root/Child/Leaf", the first active object whose name contains "Root" is taken,
            // then "Child/Leaf" is rebuilt and resolved relative to it with Transform.Find.
            string[] tokens = parentName.Split('/');

            GameObject[] allObjects = GameObject.FindObjectsOfType<GameObject>();
            for (int i = 0; i < allObjects.Length; ++i)
            {
                if (allObjects[i].name.Contains(tokens[0]))
                {
                    parent = allObjects[i];
                    break;
                }
            }

            if (parent != null)
            {
                if (tokens.Length > 1)
                {
                    string fullName = string.Empty;
                    for (int i = 1; i < tokens.Length; ++i)
                    {
                        fullName += tokens[i];
                        if (i < tokens.Length - 1)
                        {
                            fullName += "/";
                        }
                    }

                    Transform child = parent.transform.Find(fullName);
                    parent = (child != null) ? child.gameObject : null;
                }
            }

            if(parent == null)
            {
                // Five attempts in all, one second apart: retries falls from 5 to 0, rescheduling
                // after each of the first four failures and ending the step after the fifth.
                --retries;
                if(retries <= 0)
                {
                    Invoke("OnFinish", 0.5f);
                }
                else
                {
                    Invoke("SetupPointer", 1.0f);
                }
                return;
            }
            

            //find prefab
            GameObject prefab = Resources.Load<GameObject>("Prefabs/Tutorial/TutorialPointer");

            if (prefab != null && parent != null)
            {
                // On the same layer the pointer becomes the target's child and is offset locally.
                // Otherwise the target's position is carried from the main camera through viewport
                // coordinates into the UI camera's world, and the pointer is parented under Panel
                // there before the offset is added.
                if (parent.layer == prefab.layer)
                {
                    p = NGUITools.AddChild(parent, prefab);
                    p.transform.localPosition = new Vector3(p.transform.localPosition.x + offsetX, p.transform.localPosition.y + offsetY, p.transform.localPosition.z);
                }
                else
                {
                    Vector3 pos = Camera.main.WorldToViewportPoint(parent.transform.position);
                    pos = UICamera.currentCamera.ViewportToWorldPoint(pos);
                    p = NGUITools.AddChild(GameObject.Find("Panel"), prefab);
                    p.transform.position = new Vector3(pos.x, pos.y, 0);
                    p.transform.localPosition = new Vector3(p.transform.localPosition.x + offsetX, p.transform.localPosition.y + offsetY, 0);
                }
                p.name = "Pointer";

                p.GetComponent<ActionTutorialPointer>().Init(position, text);
            }

			// Without click-to-continue the step ends one second after this point, whether or not
			// a pointer was placed.
			if(!clickToContinue)
				Invoke("OnFinish",1.0f);
        }
    }

    void Update()
    {
        // Clicks are ignored until SetupPointer has found the target.
        if (parent == null) return;

        if (clickToContinue && Input.GetMouseButtonDown(0))
        {
            ray = UICamera.currentCamera.ScreenPointToRay(Input.mousePosition);

			// A click counts when the ray's 3D hit is the target's first 3D collider, or when the
			// target's 2D collider contains the mouse point in main-camera world space; immediate
			// ends the step at once, otherwise after half a second.
			if(Physics.Raycast(ray,out hit) || parent.GetComponentInChildren<Collider2D>() != null)
            {
                Collider col = parent.GetComponentInChildren<Collider>();
                Collider2D col2D = parent.GetComponentInChildren<Collider2D>();

                if ((col != null && hit.collider != null && hit.collider.gameObject == col.gameObject) || (col2D != null && col2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition))))
                {
                    Debug.Log("<color=yellow> Continue</color>");
                    if(immediate)
                    {
                        OnFinish();
                    }
                    else
                    {
                        Invoke("OnFinish", 0.5f);
                    }
                }
            }
        }

    }


}
