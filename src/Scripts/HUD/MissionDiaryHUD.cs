/*
 * Initializes the base tab on start; closing brings back the managed HUD elements and destroys the
 * parent object that holds this HUD.
 */
using UnityEngine;

public class MissionDiaryHUD : MonoBehaviour
{
    public GameObject baseTab;
    public GameObject missionTab;

    void Start()
    {
        this.baseTab.GetComponent<MissionDiaryHUDTabBase>().Initialize();
    }

    private void OnClosePressed()
    {
        HUDManager.Instance.ShowManagedHUDElements(true);
        Destroy(this.transform.parent.gameObject);
    }
}
