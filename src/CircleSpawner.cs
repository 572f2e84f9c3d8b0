/*
 * Spawns a tinted copy of a prefab around this object at a fixed rate: the first after SpawnDelay
 * seconds, then one every SpawnRepeat seconds, each with a random position, scale and color.
 */
using UnityEngine;

public class CircleSpawner : MonoBehaviour {
    public GameObject SpawnObj;
    public float SpawnRepeat = 5f;
    public float SpawnDelay = 3f;
    public float SpawnXWidth = 1f;
    public float SpawnYWidth = 1f;

    void Start () {
        InvokeRepeating("Spawn", SpawnDelay, SpawnRepeat);
    }

    void Spawn () {
        // X is uniform within plus or minus SpawnXWidth, but the Y offset is multiplied by two
        // uniform 0-to-1 values, which pulls spawns toward the centre line; for example, 0.8 times
        // 0.5 times 0.5 gives 0.2.
        Vector3 spawnPosition = new Vector3 (
            transform.position.x + Random.Range(SpawnXWidth*-1, SpawnXWidth),
            transform.position.y + Random.Range(SpawnYWidth*-1, SpawnYWidth)*Random.Range(0f, 1f)*Random.Range(0f, 1f),
                                                                                                                        transform.position.z
        );

        GameObject sp = (GameObject)Instantiate(SpawnObj, spawnPosition, new Quaternion());

        float rndScale = Random.Range(0.2f, 0.6f);
        sp.transform.localScale = new Vector2(rndScale,rndScale);

        Color rndColor = new Color(0, 0, 0, 1);
        // Integer Random.Range excludes its maximum, so this picks 0 to 4. Each case sets one
        // channel to 1, one to 0.2 and a random third, with alpha at 1.
        int whichColor = Random.Range(0, 5);

        if(whichColor == 0){
            rndColor.r = Random.Range(0.0f, 1f);
            rndColor.b = 1f;
            rndColor.g = 0.2f;
        } else if(whichColor == 1) {
            rndColor.r = 1f;
            rndColor.b = Random.Range(0.0f, 1f);
            rndColor.g = 0.2f;
        } else if(whichColor == 2) {
            rndColor.r = 0.2f;
            rndColor.b = Random.Range(0.0f, 1f);
            rndColor.g = 1f;
        } else if(whichColor == 3) {
            rndColor.r = 0.2f;
            rndColor.b = 1f;
            rndColor.g = Random.Range(0.0f, 1f);
        } else if(whichColor == 4) {
            rndColor.r = 1f;
            rndColor.b = 0.2f;
            rndColor.g = Random.Range(0.0f, 1f);
        } else {
            rndColor.r = Random.Range(0.0f, 1f);
            rndColor.b = 0.2f;
            rndColor.g = 1f;
        }

        // The cast throws unless the prefab's renderer is a SpriteRenderer.
        SpriteRenderer sr = (SpriteRenderer)sp.GetComponent<Renderer>();                      // reference to instance
        sr.color = rndColor;                                                          

    }//void Spawn END

}//CircleSpawner END
