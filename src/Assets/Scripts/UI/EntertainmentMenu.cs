/*
 * Menu panel whose first button sends the player to dance at a radio. Closing plays a click, shows
 * the managed HUD elements again and destroys the panel.
 */
using UnityEngine;

public class EntertainmentMenu : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

    public void OnButton1Clicked()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

        // Looks up the radio by its exact scene object name. Without it, a centred pop-up is shown
        // and the menu stays open.
        GameObject tmpGO = GameObject.Find("Furniture_CajaRadio_62");

        if (tmpGO != null)
        {
            tmpGO.GetComponent<EntertainmentButton>().GoToRadioAndDance();
            Close();
        } else
        {
            Utils.showPopUp(gameObject, "Panel", string.Empty, string.Empty, "Necesitas una radio para poder bailar", false, string.Empty, false, string.Empty, true, false, string.Empty, string.Empty, false, true, Utils.PopUpAlign.CENTER);
        }
    }

    public void OnButton2Clicked()
    {

    }

    public void OnButton3Clicked()
    {

    }

    public void OnButton4Clicked()
    {

    }

    public void OnButton5Clicked()
    {

    }

    public void OnButton6Clicked()
    {

    }

    public void Close()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        HUDManager.Instance.ShowManagedHUDElements(true);
        DestroyImmediate(gameObject);
    }
}
