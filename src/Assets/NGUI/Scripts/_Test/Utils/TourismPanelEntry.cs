/*
 * Table entry that opens its url in the platform browser when clicked, unless the url is empty.
 */
using UnityEngine;

public class TourismPanelEntry : MonoBehaviour
{
    public UILabel label;

    public string url;

    void OnClickMe()
    {
        if (url != string.Empty)
        {
            Application.OpenURL(url);
        }
    }
}
