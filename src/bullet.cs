/*
 * Flies along its local z axis and removes itself after lifetime seconds or on first hitting
 * anything without move, subtracting damage from any enemy it hits.
 */
using UnityEngine;

public class bullet : MonoBehaviour
{
    public float lifetime = 3.0f;
    public float speed = 50.0f;
    public int damage = 30;
    private float time;
    private Rigidbody rb;

    void Start()
    {
        time = Time.time;
        rb = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(0, 0, speed * Time.deltaTime);
        if (time + lifetime < Time.time)
        {
            Destroy(gameObject);

        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Hitting the player neither damages nor removes the bullet.
        if (collision.gameObject.GetComponent<move>())
        {
            return;
        }

        enemy enm = collision.gameObject.GetComponent<enemy>();

        if (enm != null)
        {
            enm.hp -= damage;
        }

        Destroy(gameObject);

    }
}
