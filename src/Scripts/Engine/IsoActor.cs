using UnityEngine;

/// <summary>
/// An actor standing on the isometric grid: works out its draw order from its cell and floor
/// (nearer rows in front, higher floors over lower ones). SetSpriteSorting applies it.
/// </summary>
public class IsoActor : MonoBehaviour
{
	public int floor = 0;

	private int sortingOrder;
	public int SortingOrder
	{
		get { return sortingOrder; }
	}

	void LateUpdate()
	{
		int[] cell = Utils.WorldToISOCell(transform.position);
		sortingOrder = (cell[1] - cell[0]) * 10 + floor;
	}
}
