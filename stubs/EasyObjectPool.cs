// Replacement for the MarchingBytes EasyObjectPool asset (no registry serves it): named pools of
// prefab copies, filled in Awake, handed out and taken back.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MarchingBytes
{
    [Serializable]
    public class PoolInfo
    {
        public string poolName;
        public GameObject prefab;
        public int poolSize;
    }

    public class PoolObject : MonoBehaviour
    {
        public string poolName;
        public bool isPooled;
    }

    public class EasyObjectPool : MonoBehaviour
    {
        public static EasyObjectPool instance;

        [SerializeField] private PoolInfo[] poolInfo = new PoolInfo[0];

        private readonly Dictionary<string, PoolInfo> infos = new Dictionary<string, PoolInfo>();
        private readonly Dictionary<string, Stack<PoolObject>> pools = new Dictionary<string, Stack<PoolObject>>();

        private void Awake()
        {
            instance = this;
            foreach (PoolInfo info in poolInfo)
            {
                infos[info.poolName] = info;
                pools[info.poolName] = new Stack<PoolObject>();
                for (int i = 0; i < info.poolSize; i++)
                    ReturnObjectToPool(NewObject(info, Vector3.zero, Quaternion.identity).gameObject);
            }
        }

        private PoolObject NewObject(PoolInfo info, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(info.prefab, position, rotation);
            PoolObject poolObject = copy.GetComponent<PoolObject>() ?? copy.AddComponent<PoolObject>();
            poolObject.poolName = info.poolName;
            return poolObject;
        }

        /// <summary>An inactive pooled copy placed and activated; a new copy when the pool is empty.</summary>
        public GameObject GetObjectFromPool(string poolName, Vector3 position, Quaternion rotation)
        {
            if (!pools.ContainsKey(poolName))
            {
                Debug.LogError("Invalid pool name specified: " + poolName);
                return null;
            }
            if (pools[poolName].Count == 0)
            {
                PoolObject created = NewObject(infos[poolName], position, rotation);
                created.isPooled = false;
                return created.gameObject;
            }
            PoolObject poolObject = pools[poolName].Pop();
            poolObject.isPooled = false;
            poolObject.transform.position = position;
            poolObject.transform.rotation = rotation;
            poolObject.gameObject.SetActive(true);
            return poolObject.gameObject;
        }

        /// <summary>Deactivates the object and keeps it for reuse; one already pooled is left alone.</summary>
        public void ReturnObjectToPool(GameObject gameObject)
        {
            PoolObject poolObject = gameObject.GetComponent<PoolObject>();
            if (poolObject == null || poolObject.isPooled)
                return;
            gameObject.SetActive(false);
            poolObject.isPooled = true;
            pools[poolObject.poolName].Push(poolObject);
        }
    }
}
