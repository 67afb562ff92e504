using UnityEngine;

/// <summary>
/// A bullet sits in a pool until fired; it only moves once hasShot is set by whoever charged it.
/// </summary>
public class Bullet : MonoBehaviour
{
    public float speed;
    public float volume; 
    public bool hasShot;
    public Pool pool;
    public string poolName;

    private void OnEnable()
    {
       hasShot = false;
       volume = 0;
       pool = GameObject.Find(poolName).GetComponent<Pool>();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(hasShot == true)
        {
            transform.Translate(0, 0, speed*Time.deltaTime);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Once fired, any trigger contact returns the bullet to its pool, including the target it
        // damages; a bullet still charging stays with its shooter.
        if(hasShot == true)
        {
            pool.Put(this.transform);
        }
    }

}
