/*
 * Shows a scrollable table of named links. Initialize adds one entry per name and gives it the URL
 * at the same index, so the URL list must be at least as long as the name list. Closing sends
 * "OnFinish" to an optional listener, without requiring a receiver, and destroys the panel's
 * parent object.
 */
using UnityEngine;
using System.Collections.Generic;

public class TourismPanel : MonoBehaviour
{
    public GameObject tourismPanelEntryPrefab;

    public UITable tourismTable;

    public UIScrollBar scrollBar;

    private List<string> tourismList;
    private List<string> urlsList;

    /// <summary>
    /// Stays null unless SetListener is called, and then closing only destroys the panel.
    /// </summary>
    private GameObject listener;

    public void Initialize(List<string> tourismPanelListNames, List<string> tourismPanelListURLs)
    {
        tourismList = tourismPanelListNames;
        urlsList = tourismPanelListURLs;

        for (int i = 0; i < tourismList.Count; ++i)
        {
            GameObject entryGameObject = NGUITools.AddChild(tourismTable.gameObject, tourismPanelEntryPrefab);
            TourismPanelEntry entry = entryGameObject.GetComponent<TourismPanelEntry>();
            entry.label.text = tourismList[i];
            entry.url = urlsList[i];
        }
    }

    void Start()
    {
    }

    public void SetListener(GameObject go)
    {
        listener = go;
    }

    void OnClosePressed()
    {
        if (listener != null)
        {
            listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
        }

        Destroy(transform.parent.gameObject);
    }
}
