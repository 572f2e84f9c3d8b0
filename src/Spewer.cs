/*
 * Periodically clones SpewedObj at this object's position and rotation, moves every clone along
 * its up axis each frame, and destroys clones once they are Lifetime seconds old.
 */
using UnityEngine;
using System.Collections;

public class Spewer : MonoBehaviour {

    public int SpewInterval = 1;
    public GameObject SpewedObj;
    public float SpewVelocity = 1.0f;
    public int Lifetime;

    private ArrayList spews;
    /// <summary>
    /// Spawn times, parallel to spews by index, so both lists must always be added to and removed
    /// from together.
    /// </summary>
    private ArrayList life;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start () {
        this.spews = new ArrayList ();
        this.life = new ArrayList ();
        // The first spawn happens immediately, then one every SpewInterval seconds.
        InvokeRepeating ("Spew", 0.0f, SpewInterval);
    }
	
	// Update is called once per frame
	void Update () {
        Vector3 translation;
            
        // Spews are kept in spawn order, so the oldest go first once Lifetime seconds old.
        while (this.life.Count > 0 && Time.time - (float)this.life[0] >= Lifetime) {
            Destroy ((GameObject)this.spews[0]);
            this.spews.RemoveAt (0);
            this.life.RemoveAt (0);
        }

        foreach(GameObject spew in this.spews) {
            translation = new Vector3 (0.0f, SpewVelocity, 0.0f) * Time.smoothDeltaTime;
            // Translate defaults to local space, so each clone rises along its own up axis.
            spew.transform.Translate (translation);
        }
	}

    void Spew()
    {
        this.spews.Add (GameObject.Instantiate (SpewedObj, transform.position, transform.rotation));
        this.life.Add (Time.time);
    }
}
