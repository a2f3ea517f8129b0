using UnityEngine;
using UnityEngine.UI;

public class spawn : MonoBehaviour
{
    private float spawnCooldown;
    public Transform ennemy;
    public float spawnTime = 10;
    public float spawnZone = 10;
    public int spawnMin = 1;
    public int spawnMax = 5;
    public Slider nextWave;

    public Transform player;

    public float destroy = 100f;
    public Transform explosion;

    // Start is called before the first frame update
    void Start()
    {
        spawnCooldown = Time.time + spawnTime;
    }

    // Update is called once per frame
    void Update()
    {
        if(destroy <= 0)
        {
            // The explosion is placed 8 units below the base's pivot.
            Destroy(Instantiate(explosion, transform.position - new Vector3(0,8,0), transform.rotation).gameObject,1);
            
            // The base is deactivated, so it stops spawning and never regenerates.
            gameObject.SetActive(false);           
            return;
        }

        if (spawnCooldown > Time.time)
        {
            if(nextWave)
            nextWave.value = 1 - ((spawnCooldown - Time.time)/spawnTime);
        }

        if (spawnCooldown < Time.time)
        {
            // The wave's size is drawn once, and Range excludes its max, so a wave has between
            // spawnMin and spawnMax-1 enemies.
            int count = Random.Range(spawnMin, spawnMax);
            for(int i = 0; i < count; i++)
            {
                // Places enemies uniformly in a square of side spawnZone centered on the base, at
                // height 2.
                Transform spawned = Instantiate(ennemy, new Vector3(Random.value * spawnZone - spawnZone/2 + transform.position.x,2, Random.value * spawnZone - spawnZone/2 + transform.position.z), transform.rotation);
                spawned.GetComponent<enemy>().player = player;
            }
            spawnCooldown = Time.time + spawnTime;
        }
    }

    void FixedUpdate()
    {
        if(destroy < 100)
        {
            destroy += 0.5f;
        }
    }
}
