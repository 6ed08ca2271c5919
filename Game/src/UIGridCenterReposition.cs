/*
 * Rescales a UIGrid's cells and items by how many items it holds, and keeps the row or column
 * centred on its original position. Setup records the grid's normal local position and cell size
 * and hooks the grid's pre- and post-reposition callbacks. The grid then calls these around each
 * reposition: first to scale, then to recentre. Because it runs in edit mode, ticking refresh in
 * the inspector runs Setup again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIGridCenterReposition : MonoBehaviour
{
	public bool centerGridPosition = true;
	public UIGrid uiGrid;
	public ResizeData[]	repositionData;
	public bool refresh;
	
	private Vector3 normalPosition;
	private float normalCellWidth;
	private float normalCellHeight;
	/// <summary>
	/// Holds each item's first-seen scale so that repeated repositions multiply from the unscaled
	/// value instead of compounding.
	/// </summary>
	private Dictionary<Transform, Vector3> normalScales = new Dictionary<Transform, Vector3>();
	
	private bool setup;
	
	[Serializable]
	public class ResizeData
	{
		public int listSize;
		public float size;
	}
	
	void Awake()
	{
		if( uiGrid == null )
			uiGrid = GetComponent<UIGrid>();
		if( uiGrid && Application.isPlaying )
			Setup( uiGrid );
	}
	
	void Update()
	{
		if( refresh )
		{
			refresh = false;
			if( uiGrid == null )
				uiGrid = GetComponent<UIGrid>();
			if( uiGrid )
				Setup( uiGrid );
		}
	}
	
	public void Setup( UIGrid grid )
	{
		uiGrid = grid;
		// Subscribes only when no existing handler targets this component, so repeated Setup calls
		// add no duplicates.
		if( grid.OnPreReposition == null ||
			grid.OnPreReposition.GetInvocationList().Any( entry => entry.Target == this ) == false )
			grid.OnPreReposition += OnPreReposition;		
		if( grid.OnPostReposition == null ||
			grid.OnPostReposition.GetInvocationList().Any( entry => entry.Target == this ) == false )
			grid.OnPostReposition += OnPostReposition;
		
		// These are taken at Setup time, so calling Setup after a resize captures the already
		// scaled cell sizes as the new normal.
		normalPosition = grid.transform.localPosition;
		normalCellWidth = grid.cellWidth;
		normalCellHeight = grid.cellHeight;
	}
	
	private void OnPreReposition( UIGrid grid, List<Transform> list )
	{
		ResizeData data = GetResizeData( list.Count );
		if( data != null )
		{
			grid.cellHeight = normalCellHeight * data.size;
			grid.cellWidth = normalCellWidth * data.size;
			foreach( Transform child in list )
			{
				if( normalScales.ContainsKey( child ) == false )
					normalScales[child] = child.localScale;
				child.localScale = normalScales[child] * data.size;
			}
		}
	}
	
	private void OnPostReposition( UIGrid grid, List<Transform> list )
	{
		if( centerGridPosition )
		{
			Vector3 newPos = normalPosition;
			
			switch( grid.arrangement )
			{
			case UIGrid.Arrangement.Horizontal:
				// With 5 items and cellWidth 100, the displacement is (5-1)/2*100 = 200; moving
				// 200 left puts the middle item at the original x. The vertical case moves up by
				// the same rule.
				float displacementX = 0;
				displacementX = ( list.Count - 1 ) / 2f;
				displacementX *= grid.cellWidth;
				newPos.x = normalPosition.x - displacementX;
				break;
			case UIGrid.Arrangement.Vertical:
				float displacementY = 0;
				displacementY = ( list.Count - 1 ) / 2f;
				displacementY *= grid.cellHeight;
				newPos.y = normalPosition.y + displacementY;
				break;
			default:
				break;
			}
			grid.transform.localPosition = newPos;
		}
	}
	
	/// <summary>
	/// Returns the first exact listSize match, otherwise the last entry in array order with
	/// listSize at or below the count. With entries 3 and 5, a count of 4 gives 3, and a count of 2
	/// gives null, which leaves the cells unchanged.
	/// </summary>
	private ResizeData GetResizeData( int listSize )
	{
		ResizeData data = null;
		for( int i = 0; i < repositionData.Length; i++ )
		{
			if( listSize >= repositionData[i].listSize )
			{
				data = repositionData[i];
				if( data.listSize == listSize )
					return data;
			}
		}
		return data;
	}
}
