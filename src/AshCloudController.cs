/*
 * Spawns ash clouds from the pool just above the top of the camera view, the first after a
 * configured delay and the rest at a fixed interval, publishing AshCloudCreated for each. Before
 * each spawn, earlier clouds that have dropped completely below the bottom of the view are
 * returned to the pool and forgotten.
 */
using MarchingBytes;
using System.Collections.Generic;
using UnityEngine;

public class AshCloudController : MonoBehaviour
{
    [SerializeField] private CameraBehaviour cameraScript;
    [SerializeField] private GameObject ashCloudFab;
    private float timeBeforeFirstSpawn;
    private float timeBeforeSpawn;
    private float currentTime = 1.0f;
    private List<GameObject> previousClouds = new List<GameObject>();
    const float HEIGHT_COEFF = 0.7f;

    void Awake()
    {
        LoadConfig();
        // The countdown starts with the first-spawn delay; Spawn refills it with the repeat
        // interval afterwards.
        currentTime = timeBeforeFirstSpawn;
    }

    private void LoadConfig()
    {
        timeBeforeFirstSpawn = DataController.GetFloatValue("AshCloudFirstAppearTime");
        timeBeforeSpawn = DataController.GetFloatValue("AshCloudAppearTime");
    }

    void Update()
    {
        if (currentTime > 0.0f)
        {
            currentTime -= GameController.deltaTime;

            if (currentTime <= 0.0f)
                Spawn();
        }
    }

    void Spawn()
    {
        DeactivatePreviousClouds();

        currentTime = timeBeforeSpawn;

        Vector3 spawnPoint = Vector3.zero;
        // Height comes from the prefab's markers; with camera y 10, half height 5 and cloud height
        // 2 the centre spawns at 10 + 5 + 1.4 = 16.4.
        spawnPoint.y = cameraScript.transform.position.y + cameraScript.cameraHalfHeight + ashCloudFab.GetComponent<AshCloudBehaviour>().GetHeight() * HEIGHT_COEFF;

        previousClouds.Add(EasyObjectPool.instance.GetObjectFromPool("AshCloud", spawnPoint, Quaternion.identity));

        EventAggregator.AshCloudCreated.Publish();
    }

    void DeactivatePreviousClouds()
    {
        if (previousClouds.Count == 0)
            return;

        Vector3 lowerWallPosition = new Vector3(0.0f, cameraScript.transform.position.y - cameraScript.cameraHalfHeight, 0.0f);
        // The first cloud's half height is used for every tracked cloud.
        float cloudHalf = previousClouds[0].GetComponent<AshCloudBehaviour>().GetHeight() / 2.0f;

        // Walking backwards lets RemoveAt drop an item without shifting the ones not yet checked.
        for (int i = previousClouds.Count - 1; i >= 0; i--)
        {
            // True only when the cloud's top edge is below the bottom of the view, so a partly
            // visible cloud is kept.
            if (previousClouds[i].transform.position.y + cloudHalf < lowerWallPosition.y)
            {
                EasyObjectPool.instance.ReturnObjectToPool(previousClouds[i]);
                previousClouds.RemoveAt(i);
            }
        }
    }
}
