/*
 * Two inspector codes set enemy behaviour: movementType picks a patrol direction and attackType
 * starts one of three endless firing coroutines. TakeDamage flashes the sprite and calls Die when
 * hp runs out. Die tells the Board, which starts the next wave once its count reaches zero. Start
 * finds the Player, Board and Audio Source objects by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public int movementType;
    public int attackType;
    public int hp;
    [SerializeField] GameObject projectile;
    [SerializeField] GameObject deathEffect;
    [SerializeField] AudioClip deathSound;

    Rigidbody2D rb;
    GameObject playerObject;
    Board board;
    AudioSource audioS;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        // With movementType 1 the enemy starts moving left, and with 2 it starts moving down; any
        // other value sets no velocity here.
        if (movementType == 1)
        {
            rb.velocity = Vector2.left;
        }
        else if (movementType == 2)
        {
            rb.velocity = Vector2.down;
        }

        // Each attack coroutine waits before its first shot, so the lookups below are done before
        // any attack uses them.
        if(attackType == 1)
        {
            StartCoroutine(Attack1());
        }
        else if(attackType == 2)
        {
            StartCoroutine(Attack2());
        }
        else if(attackType == 3)
        {
            StartCoroutine(Attack3());
        }

        playerObject = GameObject.Find("Player");
        board = GameObject.Find("Board").GetComponent<Board>();
        audioS = GameObject.Find("Audio Source").GetComponent<AudioSource>();
    }

    void Update()
    {
        // The velocity flips when a bound is reached, bouncing between x -8.2 and 8.2 or y -4.5
        // and 4; these are the same limits the player moves within.
        if (movementType == 1)
        {
            if (transform.position.x <= -8.2)
            {
                rb.velocity = Vector2.right;
            }
            else if (transform.position.x >= 8.2)
            {
                rb.velocity = Vector2.left;
            }
        }
        else if (movementType == 2)
        {
            if (transform.position.y <= -4.5)
            {
                rb.velocity = Vector2.up;
            }
            else if (transform.position.y >= 4)
            {
                rb.velocity = Vector2.down;
            }
        }

    }

    IEnumerator Attack1()
    {
        while (true){
            yield return new WaitForSeconds(1f);
            Projectile p = Instantiate(projectile).GetComponent<Projectile>();
            p.transform.position = transform.position;
            p.vel = new Vector2(0, -10);
            p.isEnemyProjectile = true;
            p.GetComponent<SpriteRenderer>().color = Color.red;
        };

    }

    IEnumerator Attack2()
    {
        // Every 0.02 s this fires one shot at speed 1 and turns the heading 10 degrees, so 36
        // shots (0.72 s) make a full circle. At 90 degrees, vel is (0, 1).
        int attackDegree = 0;
        while (true)
        {
            yield return new WaitForSeconds(0.02f);
            // Mathf.Cos and Mathf.Sin take radians, so the angle in degrees is converted first.
            Vector2 p = new Vector2(Mathf.Cos(attackDegree * Mathf.Deg2Rad), Mathf.Sin(attackDegree * Mathf.Deg2Rad));
            Projectile g = Instantiate(projectile).GetComponent<Projectile>();
            g.transform.position = transform.position;
            g.vel = p;
            g.isEnemyProjectile = true;
            g.GetComponent<SpriteRenderer>().color = Color.red;
            attackDegree += 10;
        };
    }

    IEnumerator Attack3()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            // Negating enemy minus player gives the vector toward the player. Doubling it makes
            // each shot reach the player's position at firing time in half a second, so a player 3
            // units below gets vel (0, -6).
            float toPlayerX = (transform.position.x - playerObject.transform.position.x)*-1; 
            float toPlayerY = (transform.position.y - playerObject.transform.position.y)*-1;
            Vector2 p = new Vector2(toPlayerX*2, toPlayerY*2);
            Projectile g = Instantiate(projectile).GetComponent<Projectile>();
            g.transform.position = transform.position;
            g.vel = p;
            g.isEnemyProjectile = true;
            g.GetComponent<SpriteRenderer>().color = Color.red;
        };
    }

    /// <summary>
    /// Only the hit that takes hp to 0 or below calls Die, so several hits in one frame lower the
    /// board's count once.
    /// </summary>
    public void TakeDamage(int amount)
    {
        hp-=amount;
        StartCoroutine(Flash());
        if(hp <= 0 && hp + amount > 0)
        {
            Die();
        }
    }

    public void Die()
    {
        // Destroy also ends this enemy's firing and flash coroutines.
        board.ReduceEnemyCount();
        GameObject eff =Instantiate(deathEffect);
        eff.transform.position = transform.position;
        audioS.PlayOneShot(deathSound);
        Destroy(gameObject);
    }

    IEnumerator Flash()
    {
        SpriteRenderer sprend = GetComponent<SpriteRenderer>();
        Color damage = new Color32(255, 255, 255, 55);
        Color og = Color.white;
        for(int i = 0; i < 2; i++)
        {
            sprend.color = damage;
            yield return new WaitForSeconds(0.1f);
            sprend.color = og;
            yield return new WaitForSeconds(0.1f);
        }
        
    }
}
