using UnityEngine;

/// <summary>
/// BG scale.
/// </summary>
public class BGScale : MonoBehaviour 
{
    #region Variables
    
	/// <summary>
	/// member variable for canvasParent
	/// </summary>
	[SerializeField]
	private RectTransform canvasParent;

	/// <summary>
	/// member variable for defaultScale
	/// </summary>
	private Vector3 defaultScale;

	/// <summary>
	/// Member variable bgScale.
	/// </summary>
	private Vector3 bgScale;

    #endregion Variables

	void Start() 
	{
		defaultScale = transform.localScale;

		ScaleBG ();
	}

    #region Class Methods

    /// <summary>
    /// Scales the size of the BG upto device's screen size
    /// </summary>
	void ScaleBG ()
	{
		bgScale = defaultScale;
		// Stretches the background against a 1080 by 1920 reference canvas, e.g. a 1440 wide
		// canvas scales x by 1.333.
		bgScale.x = defaultScale.x * (canvasParent.rect.width / 1080f);
		bgScale.y = defaultScale.y * (canvasParent.rect.height / 1920f);
		transform.localScale = bgScale;
	}
    #endregion Class Methods
} 
