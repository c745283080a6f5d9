/*
 * Builds a theory page from mission.theory, a list of dictionaries keyed by "type". Initialize
 * only stores the mission. Each time the tab is enabled, the old children are destroyed and text,
 * title or table entries are rebuilt under contentTable, then the table is laid out again and the
 * scroll view reset. Learning statements go out on enable and disable until the first disable sets
 * alreadyTinCanned.
 */
using System; 
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class MissionDiaryHUDTabTheory : MissionDiaryHUDTab {
	public GameObject noContentLabel;
	public UITable contentTable;
	public UIScrollView scroll;
	public GameObject spacePrefab;
	public GameObject labelPrefab;
	public GameObject tableRowPrefab;
	public GameObject tableColumnPrefab;
	private bool alreadyTinCanned;
	
	public MissionDiaryHUDTabTheory() {}
	
	public override void Clear()
	{
		// DestroyImmediate lowers childCount at once; plain Destroy defers removal to the end of
		// the frame, so this loop would never finish.
		while(contentTable.transform.childCount > 0)
			UnityEngine.Object.DestroyImmediate(contentTable.transform.GetChild(0).gameObject);
	}
	
	public override void Initialize(MissionDiaryHUDTabMission tabMission, ActivityMission mission, int index)
	{
		Clear();
		this.tabMission = tabMission;
		this.mission = mission;
		this.index = index;
	}
		
	private void FillTheoryData()
	{
		Clear();
			
		IList list = mission.theory;
		
		
		// A null or empty list shows the placeholder label and adds nothing.
		if(list == null || list.Count < 1){
			noContentLabel.SetActive(true);
		}else{
			noContentLabel.SetActive(false);
			
			foreach(IDictionary elem in list)
			{				
				// Entries whose type is not text, title or table are skipped; each entry must be a
				// dictionary, or the foreach cast throws.
				string type = (string)elem["type"];
				if(type == "text" || type == "title")
				{
					string text = (string)elem["text"];					
					UILabel label = NGUITools.AddChild(contentTable.gameObject, labelPrefab).GetComponentInChildren<UILabel>();
					// This turns each two-character backslash-n sequence in the data into a real
					// line break.
					label.text = text.Replace("\\n", "\n");
					
					if(type == "title"){						
						// A title is an ordinary text label drawn at font size 80.
						label.fontSize = 80;						
					}
				}
				else if(type == "table")
				{
					IList rows = (IList)elem["rows"];
					// Each row is a list of strings and becomes its own UITable, with one column
					// per cell.
					foreach(IList cols in rows)
					{
						UITable colTable = NGUITools.AddChild(contentTable.gameObject, tableRowPrefab).GetComponentInChildren<UITable>();
						colTable.columns = cols.Count;
						int maxColHeight = 0;
						
						foreach(string col in cols)
						{
							UILabel colLabel = NGUITools.AddChild(colTable.gameObject, tableColumnPrefab).GetComponent<UILabel>();
							colLabel.text = col.Replace("\\n", "\n");
							// The prefab's width is shared among the cells, e.g. width 900 with 3
							// cells gives 300 each.
							colLabel.width = colLabel.width / cols.Count;
							Bounds boundingBox = colLabel.CalculateBounds();
							if(boundingBox.size.y > maxColHeight)
							{
								maxColHeight = colLabel.height;
							}
						}
						Debug.Log("MAX COL HEIGHT: " + maxColHeight);
						// All cells in the row are given one height so they line up, and
						// ClampContent keeps text inside that fixed height.
						UILabel[] colLabels = colTable.gameObject.GetComponentsInChildren<UILabel>(false);
						foreach(UILabel colLabel in colLabels)
						{
							colLabel.overflowMethod = UILabel.Overflow.ClampContent;
							colLabel.height = maxColHeight;
						}
						colTable.Reposition();
					}
					// A spacer follows every table to separate it from the next entry.
					NGUITools.AddChild(contentTable.gameObject, spacePrefab);
				}
			}
		}
		RefreshScroll();
	}
	
	private void RefreshScroll()
	{
		// repositionNow asks the table to lay out its children again, and ResetPosition moves the
		// scroll view back to its start.
		contentTable.keepWithinPanel = true;
		contentTable.repositionNow = true;
		scroll.ResetPosition();
	}
	
	public void OnEnable()
	{
		FillTheoryData();
		RefreshScroll();
		// alreadyTinCanned is set only in OnDisable, so these statements go out only during the
		// first enable and disable cycle.
		if(!alreadyTinCanned){
			Server.LTMpostTincanStatements(mission.activityId, Server.TIN_CAN_STATEMENT_TYPE.READ_THEORY, Server.TIN_CAN_VERB_TYPE.ATTEMPTED);
			Server.LTMpostTincanStatements(mission.activityId, Server.TIN_CAN_STATEMENT_TYPE.READ_THEORY, Server.TIN_CAN_VERB_TYPE.ACTION);
		}
	}
	
	public void OnDisable()
	{
		if(!alreadyTinCanned){
			Server.LTMpostTincanStatements(mission.activityId, Server.TIN_CAN_STATEMENT_TYPE.READ_THEORY, Server.TIN_CAN_VERB_TYPE.TERMINATED);
			alreadyTinCanned = true;
		}
	}
}
