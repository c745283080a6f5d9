using UnityEngine;

/// <summary>
/// HUD button that loads a scene when clicked (tutorial steps disable it to keep the player in place).
/// </summary>
public class SceneLoader : MonoBehaviour
{
	public string sceneName;

	void OnClick()
	{
		if (enabled && !string.IsNullOrEmpty(sceneName))
		{
			Application.LoadLevel(sceneName);
		}
	}
}
