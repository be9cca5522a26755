/*
 * Spawns wave prefabs one after another, counts each wave's enemies, and shows a win or death
 * panel. Each dying enemy calls ReduceEnemyCount; once the count reaches zero, a coroutine waits
 * one second and then spawns the next wave, or calls Win after the last. Projectiles add
 * themselves to the shared projectiles list so that ClearProjectiles can wipe the field.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Board : MonoBehaviour
{
    public int enemyCount;
    public List<GameObject> projectiles;
    [SerializeField] GameObject[] wavePrefabs;
    [SerializeField] GameObject winPanel;
    [SerializeField] GameObject deathPanel;
    [SerializeField] GameObject hpPrefab;
    [SerializeField] TextMeshProUGUI waveText;

    int wavecount;

    void Start()
    {
        projectiles = new List<GameObject>();
        // enemyCount starts at 0, so this call drops it to -1 and starts the first wave.
        ReduceEnemyCount();
    }

    public void ReduceEnemyCount()
    {
        enemyCount--;
        if (enemyCount <= 0)
        {
            StartCoroutine(SpawnNextWave());
        }
    }

    IEnumerator SpawnNextWave()
    {
        yield return new WaitForSeconds(1f);
        if (wavecount < wavePrefabs.Length)
        {
            Instantiate(wavePrefabs[wavecount]);
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            enemyCount = enemies.Length;
            wavecount++;
            waveText.SetText("Wave " + wavecount.ToString() + "/" + wavePrefabs.Length.ToString());
            // The wave number is checked after the increment, so a health pickup spawns after
            // waves 4, 8 and so on.
            if (wavecount % 4 == 0)
            {
                Instantiate(hpPrefab);
            }
        }
        else
        {
            Win();
        }
    }

    public void Win()
    {
        winPanel.SetActive(true);
    }

    public void Death()
    {
        deathPanel.SetActive(true);
    }

    public void ClearProjectiles()
    {
        foreach (GameObject g in projectiles)
        {
            // Destroy takes effect at the end of the frame, so each projectile's OnDestroy removal
            // runs after this loop instead of changing the list during it.
            Destroy(g);
        }
        projectiles.Clear();
    }
}
