/*
 * Opens the configured Url through Application.OpenURL unless it equals string.Empty.
 */
using UnityEngine;

public class DispatchUrl : MonoBehaviour 
{
	public string Url;

	void OpenUrl()
	{
		if(Url != string.Empty)
		{
			Application.OpenURL(Url);
		}
	}
}
