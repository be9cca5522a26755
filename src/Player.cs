/*
 * Handles player control: WASD moves within the screen bounds, space fires upward shots limited by
 * attackRate, and holding left shift slows movement. Enemy projectiles call TakeDamage, which
 * removes one hp, clears every projectile through the Board and greys an hp icon. On the last hp,
 * it instead shows the death panel and destroys the player. Hp pickups call GetHP to restore a
 * point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    public float movementSpeed;
    public float shotSpeed;
    public float attackRate;
    public float shiftSlowdown;
    public int damage;
    public int maxhp;

    [SerializeField] GameObject projectile;
    [SerializeField] GameObject deathEffect;
    [SerializeField] Image[] hpSymbols;
    [SerializeField] AudioClip deathSound;
    [SerializeField] AudioClip shootSound;

    Rigidbody2D rb;
    float attackCount;
    Board board;
    int hp;
    AudioSource audioS;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        hp = maxhp;
        board = GameObject.Find("Board").GetComponent<Board>();
        audioS = GameObject.Find("Audio Source").GetComponent<AudioSource>();
    }

    void Update()
    {
        Vector2 movement = transform.position;
        // Bounds are checked against the position before the step, so the player can pass a bound
        // by at most one frame's movement.
        if(Input.GetKey("w") && transform.position.y < 4)
        {
            movement.y += movementSpeed * Time.deltaTime;
        }

        if (Input.GetKey("s") && transform.position.y > -4.5)
        {
            movement.y -= movementSpeed * Time.deltaTime;
        }

        if (Input.GetKey("a") && transform.position.x > -8.2)
        {
            movement.x -= movementSpeed * Time.deltaTime;
        }

        if (Input.GetKey("d") && transform.position.x < 8.2)
        {
            movement.x += movementSpeed * Time.deltaTime;
        }
        rb.MovePosition(movement);

        // attackCount adds up the seconds since the last shot; with attackRate 0.2, holding space
        // fires about five shots per second.
        attackCount += Time.deltaTime;
        if (Input.GetKey("space") && attackCount >= attackRate)
        {
            Projectile p = Instantiate(projectile).GetComponent<Projectile>();
            p.transform.position = transform.position;
            p.vel = new Vector2(0, shotSpeed);
            p.damage = damage;
            audioS.PlayOneShot(shootSound);
            attackCount = 0;
        }

        // Dividing on press and multiplying on release restores the speed, so 5 with shiftSlowdown
        // 2 becomes 2.5 and then 5 again.
        if(Input.GetKeyDown("left shift"))
        {
            movementSpeed /= shiftSlowdown;
        }
        if (Input.GetKeyUp("left shift"))
        {
            movementSpeed *= shiftSlowdown;
        }
    }

    public void TakeDamage()
    {
        hp -= 1;
        // Any hit removes every projectile on screen, the player's own shots included.
        board.ClearProjectiles();
        StartCoroutine(Flash());
        if(hp <= 0)
        {
            GameObject effect = Instantiate(deathEffect);
            effect.transform.position = transform.position;
            audioS.PlayOneShot(deathSound);
            board.Death();
            Destroy(gameObject);
        }
        else
        {
            // This greys the last 3 - hp icons; with hp 1, indices 2 and 1 turn grey and index 0
            // stays white.
            for (int i = 0; i < 3 - hp; i++)
            {
                hpSymbols[2-i].color = new Color(0.2f, 0.2f, 0.2f);
            }
        }
    }

    public void GetHP()
    {
        if(hp < maxhp)
        {
            hp += 1;
        }
        // Whitens indices 0 to hp-1, one icon for each hp.
        for(int i = 0; i < hp; i++)
        {
            hpSymbols[i].color = Color.white;
        }
    }

    IEnumerator Flash()
    {
        SpriteRenderer sprend = GetComponent<SpriteRenderer>();
        Color damage = new Color32(255, 255, 255, 55);
        Color og = Color.white;
        for (int i = 0; i < 2; i++)
        {
            sprend.color = damage;
            yield return new WaitForSeconds(0.1f);
            sprend.color = og;
            yield return new WaitForSeconds(0.1f);
        }

    }
}
