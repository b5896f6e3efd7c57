/*
 * Turns camera choices into CameraManager calls. Awake fills a popup from the names in
 * cameraCommands. A popup selection or a number key 0–6 ends in setCamViewMode, which forwards the
 * mode only when a CameraManager exists. The zoom callbacks pass fixed factors straight to
 * CameraManager.
 */
using System;
using UnityEngine;

[Serializable]
public class cameraReturnValues
{
	public String	name;
	public int		command;
}

public class NGUI_CameraHandler : NGUI_Base {
	
	public cameraReturnValues[]		cameraCommands;
	public UIPopupList				ourPopupList;

	private int		camViewMode = 9;

	void Awake()
	{
		if(ourPopupList)
		{
			ourPopupList.items.Clear();
			
			// The popup items follow the order of cameraCommands, and only the names are listed.
			// CameraSelectionChange maps a name back to its command.
			for(int i = 0; i < cameraCommands.Length; i++)
			{
				string	thisTag = cameraCommands[i].name;
				ourPopupList.items.Add(thisTag);
			}
		}
	}
	
	public void	onZoomIn()		{	CameraManager.Instance.commandGUIZoom(0.93f);	}
	
	public void	onZoomOut()		{	CameraManager.Instance.commandGUIZoom(1.08f);	}
	
	public void	CameraSelectionChange(string selectedItemName)
	{
		foreach(cameraReturnValues thisValue in cameraCommands)
		{
			// The loop does not stop at the first match, so if names repeat, each match is applied
			// and the last one's command takes effect.
			if(thisValue.name == selectedItemName)
			{
				setCamViewMode(thisValue.command, true);
			}
		}
	}

	void Update()
	{
		if (Input.GetKeyDown("1"))	setCamViewMode(1, true);
		if (Input.GetKeyDown("2"))	setCamViewMode(2, true);
		if (Input.GetKeyDown("3"))	setCamViewMode(3, true);
		if (Input.GetKeyDown("4"))	setCamViewMode(4, true);
		if (Input.GetKeyDown("5"))	setCamViewMode(5, true);
		if (Input.GetKeyDown("6"))	setCamViewMode(6, true);
		if (Input.GetKeyDown("0"))	setCamViewMode(0, true);
	}
	public void	setCamViewMode(int md, bool overideChanged)
	{
		if(CameraManager.Instance != null)
		CameraManager.Instance.setCameraMode(md);
	}
}
