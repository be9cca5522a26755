/*
 * A health pickup that disappears after ten seconds; touching the Player-tagged object destroys it
 * and calls GetHP to restore one point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Hp : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(KillCountdown());
    }

    IEnumerator KillCountdown()
    {
        yield return new WaitForSeconds(10f);
        Destroy(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player")
        {
            Destroy(gameObject);
            collision.GetComponent<Player>().GetHP();
        }
    }
}
