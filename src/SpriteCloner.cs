/*
 * Copies the sprite from ClonedObject's SpriteRenderer onto this object's SpriteRenderer every
 * frame while both renderers exist.
 */
using UnityEngine;

public class SpriteCloner : MonoBehaviour {

	public GameObject ClonedObject;

	void Update () {
		SpriteRenderer clonedRenderer = ClonedObject.GetComponent<SpriteRenderer>();
		SpriteRenderer rend = GetComponent<SpriteRenderer>();

		if (clonedRenderer != null && rend != null) 		
			rend.sprite = clonedRenderer.sprite;

	}
	
	private Sprite lastSprite;


}
