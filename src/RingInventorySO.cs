using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu (fileName = "Ring", menuName = "Ring Inventory", order = 50)]
public class InventoryRing : ScriptableObject //ScriptableObject just to View in editor
{
	/// <summary>
	/// Each entry lists the price in ads or gems and the level it unlocks at.
	/// </summary>
	public List<RingClass> rings = new List<RingClass> ();
}

[System.Serializable]
public class RingClass
{
	public Sprite icon;
	public int ads;
	public int diamonds;
	public int unlockLevel;
}
