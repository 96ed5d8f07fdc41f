using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Power", menuName = "Power Inventory", order = 49)]
public class InventoryPower : ScriptableObject //ScriptableObject just to View in editor
{
	/// <summary>
	/// Each entry lists the price in ads or gems and the level it unlocks at.
	/// </summary>
	public List<PowerClass> powers = new List<PowerClass>();
}

[System.Serializable]
public class PowerClass
{
	public Sprite icon;
	public int ads;
	public int diamonds;
	public int unlockLevel;
}
