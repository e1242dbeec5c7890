/*
 * Drops pickup bottles from the pool above the camera view near the hero on a countdown that runs
 * only during gameplay outside the tutorial. After each spawn, the next interval is taken from a
 * JSON table keyed by how many bottles have spawned so far. While the configured double-bottle
 * time is still running, each spawn places two bottles, one to each side of the hero; after it
 * runs out, a single bottle is placed. Before each bottle, tracked bottles already back in the
 * pool or far below the camera are dropped, and the spawn point moves up until it no longer
 * overlaps a rock.
 */
using MarchingBytes;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BottleSpawner : MonoBehaviour
{
    [SerializeField] private CameraBehaviour cameraScript;
    [SerializeField] private Transform heroTransform;

    private bool isSpawnTime;
    private float currentTime;
    private int currentBottleIndex;
    private float doubleBoutleTime;
    /// <summary>
    /// Static, so the value is shared by every spawner instance; Awake overwrites it from config
    /// and uses it as the first interval.
    /// </summary>
    private static float timeBetweenSpawns = 1.0f;
    private const float SEARCH_DELTA = 0.5f;
    private static readonly Vector3 POSITION_DELTA = new Vector3(0.0f, -2.0f, 0.0f);
    private const float TILE_COEFF = 1.0f;
    const float TILE_SPREAD_COEFF = 0.4f;

    private List<Subscription> subscriptionsList = new List<Subscription>();
    private List<BottleTimer> timersList = new List<BottleTimer>();
    private List<PoolObject> previousBottlesList = new List<PoolObject>();

    void Awake()
    {
        timeBetweenSpawns = DataController.GetFloatValue("BottleSpawnTime");
        currentTime = timeBetweenSpawns;
        LoadProbabilities();
        GetSpawnTime();
    }

    private void LoadProbabilities()
    {
        doubleBoutleTime = DataController.GetFloatValue("DoubleBoutleTime");

        string data = DataController.GetStringValue("BottleSpawnTimeArray");
        var jsonNode = JSON.Parse(data);

        foreach (var child in jsonNode.Children)
        {
            BottleTimer bottleTimer;
            bottleTimer = new BottleTimer();
            // Each entry is a pair of a bottle-count threshold and an interval in seconds, for
            // example [[5, 2.0], [10, 1.5]].
            bottleTimer.bottleAmount = child[0].AsInt;
            bottleTimer.timeToSpawn = child[1].AsFloat;
            timersList.Add(bottleTimer);
        }
    }

    private float GetSpawnTime()
    {
        for(int i = 0; i < timersList.Count; i++)
        {
            // Returns the first interval whose threshold exceeds the count: with [[5, 2.0], [10,
            // 1.5]], count 3 gives 2.0 and count 7 gives 1.5. From 10 on no threshold matches and
            // the last entry's 1.5 is used. An empty table makes that last lookup throw.
            if (currentBottleIndex < timersList[i].bottleAmount)
                return timersList[i].timeToSpawn;
        }

        return timersList[timersList.Count - 1].timeToSpawn;
    }

    public void Update()
    {
        if (GameController.isTutorial || !GameController.isGameplaying)
            return;

        if (currentTime > 0.0f)
        {
            currentTime -= GameController.deltaTime;
            if (currentTime <= 0.0f)
            {
                isSpawnTime = true;

                // The double-bottle timer runs on its own below, independent of the spawn
                // countdown, so doubles stop when that time runs out.
                if (doubleBoutleTime <= 0.0f)
                    SpawnBottle(GenerateBottlePosition);
                else
                    DoubleSpawnBottle();
            }
        }

        if (doubleBoutleTime > 0.0f)
            doubleBoutleTime -= GameController.deltaTime;
    }

    void SpawnBottle(Func<Vector3> positionGenerator)
    {
        // Each call uses up the flag, which is why DoubleSpawnBottle sets it again before its
        // second call.
        if (isSpawnTime)
        {
            ReturnOldBottles();

            // Incremented before the lookup, so the next wait reflects the bottle being spawned
            // now; a double spawn counts twice, and the second call's interval replaces the first.
            currentBottleIndex++;
            isSpawnTime = false;
            currentTime = GetSpawnTime();

            Vector3 spawnPoint = positionGenerator();

            bool canSpawn = false;
            while (!canSpawn)
            {
                // Only colliders tagged Rock push the point up, 0.5 units per try; any other
                // overlap is accepted and the loop ends.
                Collider2D col = Physics2D.OverlapCircle(spawnPoint, 0.3f);

                if (col != null && col.CompareTag("Rock"))
                {
                    spawnPoint.y += SEARCH_DELTA;
                    canSpawn = false;
                }
                else
                {
                    canSpawn = true;
                }
            }

            var bottleObj = EasyObjectPool.instance.GetObjectFromPool("Bottle", spawnPoint, Quaternion.identity);
            previousBottlesList.Add(bottleObj.GetComponent<PoolObject>());
        }
    }

    void ReturnOldBottles()
    {
        if (previousBottlesList.Count == 0)
            return;

        for (int i = previousBottlesList.Count - 1; i >= 0; i--)
        {
            // Bottles already back in the pool, for example after being picked up, are only
            // removed from the list.
            if (previousBottlesList[i].isPooled)
            {
                previousBottlesList.RemoveAt(i);
                continue;
            }

            // The threshold is two camera half widths below the camera centre; with camera y 20
            // and half width 3, bottles below y 14 are pooled.
            if (previousBottlesList[i].transform.position.y < cameraScript.transform.position.y - cameraScript.cameraHalfWidth * 2.0f)
            {
                EasyObjectPool.instance.ReturnObjectToPool(previousBottlesList[i].gameObject);
                previousBottlesList.RemoveAt(i);
            }
        }
    }

    struct BottleTimer
    {
        public int bottleAmount;
        public float timeToSpawn;
    }

    void DoubleSpawnBottle()
    {
        isSpawnTime = true;
        SpawnBottle(() => GenerateHalfBottlePosition(false));
        isSpawnTime = true;
        SpawnBottle(() => GenerateHalfBottlePosition(true));
    }

    Vector3 GenerateBottlePosition()
    {
        // Up to one tile either side of the hero; POSITION_DELTA then puts the bottle 2 units
        // below the top edge of the view.
        float x = UnityEngine.Random.Range(heroTransform.position.x - GameController.tileSize * TILE_COEFF,
            heroTransform.position.x + GameController.tileSize * TILE_COEFF);
        float y = cameraScript.transform.position.y + cameraScript.cameraHalfHeight;

        Vector3 position = new Vector3(x, y) + POSITION_DELTA;
        return position;
    }

    Vector3 GenerateHalfBottlePosition(bool isRightHalf)
    {
        float x = 0.0f;
        // Each half covers 0.4 to 1 tile on its side, leaving a 0.8-tile gap straight above the
        // hero so the pair never overlaps.
        if (isRightHalf)
            x = UnityEngine.Random.Range(heroTransform.position.x + GameController.tileSize * TILE_SPREAD_COEFF,
            heroTransform.position.x + GameController.tileSize * TILE_COEFF);
        else
            x = UnityEngine.Random.Range(heroTransform.position.x - GameController.tileSize * TILE_COEFF,
            heroTransform.position.x - GameController.tileSize * TILE_SPREAD_COEFF);

        // With camera y 10 and half height 5 the height falls between 15 and 16.5 before the
        // 2-unit drop, which staggers the pair.
        float y = cameraScript.transform.position.y + cameraScript.cameraHalfHeight * UnityEngine.Random.Range(1.0f, 1.3f);

        Vector3 position = new Vector3(x, y) + POSITION_DELTA;
        return position;
    }

    private void OnDestroy()
    {
        foreach (var sub in subscriptionsList)
            sub.Unsubscribe();
    }
}
