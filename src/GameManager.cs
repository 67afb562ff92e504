using UnityEngine;

public class GameManager : MonoBehaviour
{
    //the main idea is to use pooling the enemy and regenerate every 5 seconds;
    public Transform player;
    public Pool enemyPool;
    public Pool enemyBulletPool;
    public float timer;
    public Transform enemyParent;
    // Start is called before the first frame update
    void Start()
    {
        // Starting at 5 makes the first enemy spawn on the first frame.
        timer = 5;
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= 5)
        {
            // With 8 or more enemies the timer keeps running, so one spawns as soon as a slot
            // frees up.
            if(enemyParent.childCount < 8)
            {
                GenerateEnemy();
                timer = 0;
            }
           
        }
    }

    private void GenerateEnemy()
    {

        // Spawns in a 100 by 100 square around the origin at height 20.
        Vector3 randomPosi = new Vector3((Random.value - 0.5f) * 100, 20, (Random.value - 0.5f) * 100);
        enemyPool.Get(randomPosi, Quaternion.identity, enemyParent);
    }
}
