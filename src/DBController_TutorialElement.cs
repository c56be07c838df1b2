/*
 * Serializable data for one tutorial step: the step name, its show/hide target, and optional
 * settings that override an item's type, names and cost.
 */
using System;
using UnityEngine;

[Serializable]
public class DBController_TutorialElement {
	public DBStepName StepName;
	public ShowHide StepShowHide;
	public bool OverrideItem = false;
	public int Argument = -1;
	public DBController_TutorialItemOverride Settings = new DBController_TutorialItemOverride();
}

[Serializable]
public class DBController_TutorialItemOverride { 
	public Inventory.InventoryType ForceType;
	public string ForceBaseName;
	public string ForceName;
	public int ForceCost = 60;
}
