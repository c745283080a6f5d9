using UnityEngine;

// Pages a UIGrid inside its clipped view: itemsPerPage children a page, the grid slides one pageWidth a page.
public class PageScrollView : MonoBehaviour
{
	public int itemsPerPage = 12;
	public float pageWidth = 1000f;

	private int page;
	private Vector3 origin;
	private bool hasOrigin;

	public void RefreshMe()
	{
		GoToPage(page);
	}

	public void GoToPage(int page)
	{
		if (!hasOrigin)
		{
			origin = transform.localPosition;
			hasOrigin = true;
		}
		int pageCount = Mathf.Max(1, Mathf.CeilToInt(transform.childCount / (float)itemsPerPage));
		this.page = Mathf.Clamp(page, 0, pageCount - 1);
		transform.localPosition = origin - new Vector3(this.page * pageWidth, 0f, 0f);
	}

	public void NextPage()
	{
		GoToPage(page + 1);
	}

	public void PreviousPage()
	{
		GoToPage(page - 1);
	}
}
