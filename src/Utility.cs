/*
 * Stores the current local time, shifted by optional minutes, in PlayerPrefs as a string.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security;

public class Utility : MonoBehaviour {

	#region Date & Time

	static System.DateTime tempDate;
	static System.DateTime saveDate;

	internal static void SaveCurentTime(string argKey, int argAddMinutes = 0)
	{
		tempDate = System.DateTime.Now;
		// For example, 30 stores a time thirty minutes ahead.
		saveDate = tempDate.AddMinutes (argAddMinutes);
		// ToBinary keeps the DateTime Kind; reading it back needs long.Parse and then
		// DateTime.FromBinary.
		PlayerPrefs.SetString (argKey, saveDate.ToBinary().ToString());
	}
	#endregion
}
