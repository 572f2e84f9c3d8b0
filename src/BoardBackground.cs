using UnityEngine;

/// <summary>
/// The board background, with a fallback background if no deck is set.
/// </summary>
public class BoardBackground : MonoBehaviour
{
	/// <summary>
	/// The current dynamic background.
	/// </summary>
	public GameObject CurrentBackground { get; private set; }
	
	/// <summary>
	/// The fallback background.
	/// </summary>
	public GameObject Fallback;

	/// <summary>
	/// The applied scale.
	/// </summary>
	public Vector3 AppliedScale = Vector3.one;
	
	/// <summary>
	/// The on screen transition in.
	/// </summary>
	public void OnScreenTransitionIn()
	{
		GameObject prefab = PlayerSingleton.Instance.GetComponent<PlayerProgression>().currentDeck.gameBackgroundPrefab;
		
		// A new deck background replaces the old one; without one, the previous dynamic background
		// is kept and the fallback is shown as well.
		if (prefab != null)
		{
			if (this.CurrentBackground != null)
			{
				Destroy(CurrentBackground);
			}
			
			this.CurrentBackground = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
			// Parented after instantiation, so AppliedScale is set as a local scale relative to
			// this object.
			this.CurrentBackground.transform.parent = this.transform;
			this.CurrentBackground.transform.localScale = this.AppliedScale;
			
			if (Fallback != null)
			{
				Fallback.SetActive(false);
			}
		}
		else if (Fallback != null)
		{
			Fallback.SetActive(true);
		}
	}
}
