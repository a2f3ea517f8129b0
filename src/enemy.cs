/*
 * Steers an enemy toward player at a slightly randomised speed and shows its hp on an optional
 * slider. When hp reaches zero it spawns a one-second explosion, adds a kill to the player's move
 * and removes itself. Touching the player takes damage from the player's hp and also removes the
 * enemy.
 */
using UnityEngine;
using UnityEngine.UI;

public class enemy : MonoBehaviour
{
    public Transform player;
    public float speed = 5.0f;
    public int rotation = 70;
    public int maxHealth = 100;
    public int hp = 100;
    public int damage = 20;
    public Slider life;
    public Transform explosion;

    void Start()
    {
        // Adds a uniform offset in [-0.5, 0.5], so the default 5 becomes anywhere from 4.5 to 5.5.
        speed += -0.5f + Random.value;
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(0, 0, speed*Time.deltaTime);
        if (player != null)
        {
            Vector3 targetDir = player.position - transform.position;
            float step = rotation * Time.deltaTime;
            // RotateTowards takes the step in radians, so rotation acts as radians per second.
            Vector3 newDir = Vector3.RotateTowards(transform.forward, targetDir, step, 0.0f);
            Debug.DrawRay(transform.position, newDir, Color.red);

            transform.rotation = Quaternion.LookRotation(newDir);
        }

        if (life != null)
        {
            // The float cast avoids integer division: hp 45 of 100 gives 0.45 rather than 0.
            life.value = (float) hp / maxHealth;
        }


        if (hp <= 0)
        {
            Destroy(Instantiate(explosion, transform.position, transform.rotation).gameObject,1);
            player.GetComponent<move>().killed += 1;
            Destroy(gameObject);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        move player = collision.gameObject.GetComponent<move>();

        if (player == null)
        {
            return;
        }

        player.hp -= damage;

        collision.gameObject.GetComponent<AudioSource>().Play();

        Destroy(gameObject);

    }
}
