/*
 * Defines an asset, creatable from the editor menu, holding a list of ball entries; each entry
 * pairs an icon with ad count, diamond cost and unlock level values.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Ball", menuName = "Ball Inventory", order = 51)]
public class InventoryBall : ScriptableObject //ScriptableObject just to View in editor
{
	public List<BallClass> balls = new List<BallClass>();
}

[System.Serializable]
public class BallClass
{
	public Sprite icon;
	public int ads;
	public int diamonds;
	public int unlockLevel;
}
