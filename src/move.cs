/*
 * Runs the player and the round. The scene starts paused until Play is called. Update handles
 * restart, win and loss, shooting, the reload sliders, the shrinking border, regeneration and the
 * heal pickup's return, while FixedUpdate sets the physics velocity. The triggers collect heal
 * pickups and drain a spawn's destroy value. Pausing works through Time.timeScale, which also
 * stops Time.time and deltaTime, so cooldowns, border shrink and regeneration all freeze with it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class move : MonoBehaviour
{
    public float speed = 20f;
    public float jump = 10f;
    public float rotation = 20f;
    public float hp = 100f;
    public int killed = 0;
    
    public float healAmmount = 1f;
    public int maxHp = 100;

    public float cooldown = 5f;
    /// <summary>
    /// The moment after which the next normal shot is allowed.
    /// </summary>
    private float cooldownTime;
    public Transform bullet;
    public Transform bulletSpawnPoint;

    public float ultCooldown = 30f;
    private float ultCooldownTime;

    /// <summary>
    /// Used as the border's x/z scale and, halved, as the safe radius around it.
    /// </summary>
    public float boderSize = 125f;
    public int win = 10;

    float healTime;

    Rigidbody rb;

    public Slider reload;
    public Slider ultReload;
    public Slider life;
    public Transform border;
    public GameObject heal;
    public Text text;
    public Text kill;

    public Material damageMat;

    public void Play()
    {
        Time.timeScale = 1f;
        Cursor.lockState = CursorLockMode.Locked;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The game stays frozen until Play sets the time scale back to 1.
        Time.timeScale = 0f;

        cooldownTime = Time.time;
        healTime = Time.time;

        // The normal shot is ready at once, but the ultimate only after ultCooldown seconds of
        // play.
        ultCooldownTime = Time.time + ultCooldown;

        rb = transform.GetComponent<Rigidbody>();

        // Reset here because Update raises _dark as health drops and a loss sets _softness to 0.
        damageMat.SetFloat("_dark", 0f);
        damageMat.SetFloat("_softness", 1f);

        if (bulletSpawnPoint == null)
        {
            bulletSpawnPoint = transform;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(healTime <= Time.time)
        { //add heal if not used

            // Once healTime has passed, a hidden pickup comes back shifted 5 units on x and z.
            if(!heal.activeSelf) {

                heal.transform.position += new Vector3(5, 0, 5);
                heal.SetActive(true);
            }
        }

        // Input is still read while paused, so Enter restarts after a win or loss.
        if (Input.GetKey(KeyCode.Return))
        {
            Cursor.lockState = CursorLockMode.None;
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        kill.text = killed  +"/"+ win;

        if (killed >= win)
        {
            Time.timeScale = 0f;
            text.text = "YOU WIN\nPresse Enter to restart";

        }


        // The ultimate wins when both are ready and leaves the normal cooldown untouched. With the
        // defaults it fires a bullet ten times larger dealing 30 × 10 = 300.
        if (Input.GetMouseButton(0) && ultCooldownTime < Time.time)
        {
            Transform ball = Instantiate(bullet, bulletSpawnPoint.position, transform.rotation);
            ball.localScale = ball.localScale * 10;
            ball.GetComponent<bullet>().damage *= 10;
            ultCooldownTime = Time.time + ultCooldown;
        }
        else if (Input.GetMouseButton(0) && cooldownTime < Time.time)
        {
            Instantiate(bullet, bulletSpawnPoint.position, transform.rotation);
            cooldownTime = Time.time + cooldown;
        }

        if(ultCooldownTime > Time.time)
        {
            // Fills from 0 to 1 while cooling down: with 15 of 30 seconds left it shows 0.5. Once
            // ready it stops updating.
            if(ultReload)
            ultReload.value = 1-((ultCooldownTime - Time.time) / ultCooldown);
        }

        if (cooldownTime > Time.time){
            if(reload)
            reload.value = 1-((cooldownTime - Time.time) / cooldown);
        }

        if (life)
        {
            // hp is a float, so 75 of 100 gives 0.75.
            life.value = hp / maxHp ;
        }

        Jump();

        if(hp <= 0)
        {
            Time.timeScale = 0f;
            damageMat.SetFloat("_softness", 0f);
            text.text = "YOU LOSE\nPresse Enter to restart";
        }

        

        if(boderSize > 10)
        {
            // Shrinks 0.2 per second until the size reaches 10, so from 125 this takes about 575
            // seconds.
            boderSize -= Time.deltaTime * 0.2f;
           
            border.localScale = new Vector3(boderSize, border.localScale.y, boderSize);

           
        }
        if( Vector3.Distance(transform.position, border.position )> boderSize/2)
        {
            // Outside the ring the player loses 5 hp per second.
            hp -= 5f * Time.deltaTime;
        }

        if(hp < maxHp)
        {
            hp += healAmmount * Time.deltaTime;
            // Shows the missing share of health: hp 60 gives 0.4.
            damageMat.SetFloat("_dark", 1 - hp / maxHp);
        }
    }

    void FixedUpdate()
    {
        Movement();
    }

    void Jump()
    {
        // A vertical speed within ±0.1 counts as standing on the ground.
        if (Input.GetButtonDown("Jump") && rb.velocity.y > -0.1f && rb.velocity.y < 0.1f)
        {
            rb.velocity = new Vector3(rb.velocity.x, jump, rb.velocity.z);
        }

        if (Input.GetButtonUp("Jump") && rb.velocity.y > 0)
        {
            // Releasing jump while rising halves the upward speed, which gives a shorter jump.
            rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y * 0.5f, rb.velocity.z);
        }
    }

    void Movement()
    {
        // The velocity is rebuilt each physics step from the "X" and "Y" axes. Only the current
        // vertical part is kept, so gravity and jumps carry on.
        rb.velocity = transform.forward * Input.GetAxis("X") * speed + Input.GetAxis("Y") * speed * transform.right + rb.velocity.y * transform.up;
        transform.eulerAngles += new Vector3(0, rotation * Input.GetAxis("Mouse X"), 0);
    }

    void OnTriggerEnter(Collider other) {
        
        // Layer 7 acts as the heal pickup: it gives 30 hp up to maxHp, is hidden, and comes back
        // 10 seconds later.
        if (other.gameObject.layer == 7) {
            hp += 30;
            if (hp > maxHp){
                hp = maxHp;
            }
            other.gameObject.SetActive(false);
            healTime = Time.time + 10;

        }
   
    }

    void OnTriggerStay(Collider other){

        if( other.gameObject.tag == "Base"){
            
            // This runs every physics step of contact, while spawn adds 0.5 back each FixedUpdate,
            // so a base drains at a net 0.5 per step.
            other.GetComponent<spawn>().destroy -= 1;
        }
    }


}
