/*
 * Serializable data classes describe levels as a list, each level holding blow stations and rings
 * with a position and scale; rings also carry an integer type.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LevelCreator {

	public List<LevelData> levelData;

}


[System.Serializable]
public class LevelData {
	public List<BlowStationData> blowStations;
	public List<RingsData> rings;
}

[System.Serializable]
public class BlowStationData{
	public Vector3 position;
	public Vector3 scale;
}

[System.Serializable]
public class RingsData{
	public int type;
	public Vector3 position;
	public Vector3 scale;
}
