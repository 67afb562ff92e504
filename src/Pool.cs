/*
 * Keeps inactive instances of one prefab, loaded from Resources at prefabAddress, under its own
 * transform and hands them out again instead of creating new ones. Get reuses the most recently
 * returned instance, or instantiates a new one when the list is empty; Put parks an instance
 * inactive for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pool : MonoBehaviour
{
    //pooling, when enemy died, push the enemy into pool, and just modify its position rather than instanticate a new enemy
    public List<Transform> list;
    public GameObject prefab;
    public string prefabAddress;
    void Awake()
    {
        list = new List<Transform>();
        prefab = Resources.Load<GameObject>(prefabAddress);                             
    }

    public Transform Get(Vector3 posi, Quaternion rota, Transform parent)
    {
        
        if (list.Count > 0)
        {
            Transform his = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            his.SetParent(parent);
            his.position = posi;
            his.rotation = rota;
            // Activating after placing it means OnEnable in Bullet or Enemy resets its state at
            // the new position.
            his.gameObject.SetActive(true);
            return his;
        }
        else
        {
            GameObject copy = Instantiate(prefab, posi, rota, parent);
            return copy.transform;
        }
    }

    public void Put(Transform go)
    {
        
        go.parent = this.transform;
        go.gameObject.SetActive(false);
        list.Add(go);
    }
}
