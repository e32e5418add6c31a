/*
 * Sets a row's label text and optional click callback, then activates the row; if no button is
 * assigned, only the label is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class ListItem : Core.BaseScript
{
	#region Variables
	[SerializeField] Button button = null;
	[SerializeField] Text label = null;
	#endregion Variables

	public void Init(string label, System.Action onClick = null)
	{
		if (button != null)
			button.SetListener(() => { if (onClick != null) onClick(); });
		this.label.text = label;
		SetActive(true);
	}
}
