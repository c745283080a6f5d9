using UnityEngine;

/// <summary>
/// Keeps the avatar's sprites in front of or behind the scene as it moves, keeping the body parts' own order.
/// </summary>
public class SetSpriteSorting : MonoBehaviour
{
	private SpriteRenderer[] renderers;
	private int[] partOrders;

	void Start()
	{
		renderers = GetComponentsInChildren<SpriteRenderer>(true);
		partOrders = new int[renderers.Length];
		for (int i = 0; i < renderers.Length; i++)
		{
			partOrders[i] = renderers[i].sortingOrder;
		}
	}

	void LateUpdate()
	{
		IsoActor actor = GetComponentInParent<IsoActor>();
		int baseOrder = (actor != null && actor.enabled) ? actor.SortingOrder * 100 : Mathf.RoundToInt(-transform.position.y * 100);
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i] != null)
			{
				renderers[i].sortingOrder = baseOrder + partOrders[i];
			}
		}
	}
}
