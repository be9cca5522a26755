/*
 * Each frame moves a shot by its vel. The shot stays on the Board's projectiles list from Start to
 * OnDestroy, and is destroyed after 20 seconds or on hitting a target. Enemy shots affect only the
 * Player-tagged object, and player shots affect only Enemy-tagged ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    [SerializeField] AudioClip enemyHitSound;
    [SerializeField] AudioClip playerHitSound;

    Rigidbody2D rb;
    Board board;
    AudioSource audioS;
    public Vector2 vel;
    public bool isEnemyProjectile;
    public int damage;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        StartCoroutine(KillCountdown());
        board = GameObject.Find("Board").GetComponent<Board>();
        audioS = GameObject.Find("Audio Source").GetComponent<AudioSource>();
        board.projectiles.Add(gameObject);
    }

    void Update()
    {
        // vel is in units per second; scaling it by Time.deltaTime keeps the step independent of
        // frame rate.
        Vector2 v = new Vector2(transform.position.x + (vel.x * Time.deltaTime), transform.position.y + (vel.y * Time.deltaTime));
        rb.MovePosition(v);
    }

    IEnumerator KillCountdown()
    {
        yield return new WaitForSeconds(20f);
        Destroy(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (isEnemyProjectile)
        {
            if (collision.gameObject.tag == "Player")
            {
                collision.GetComponent<Player>().TakeDamage();
                audioS.PlayOneShot(playerHitSound);
                Destroy(gameObject);
            }
        }
        else
        {
            if(collision.gameObject.tag == "Enemy")
            {
                collision.gameObject.GetComponent<Enemy>().TakeDamage(damage);
                audioS.PlayOneShot(enemyHitSound);
                Destroy(gameObject);
            }
        }
    }

    private void OnDestroy()
    {
        // Removal here keeps the Board's list free of destroyed objects, whether they went by a
        // hit, the timeout or ClearProjectiles.
        board.projectiles.Remove(gameObject);
    }
}
