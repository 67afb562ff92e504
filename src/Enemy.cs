/*
 * Drives one pooled enemy that turns to face the player each frame and keeps growing a bullet from
 * the enemy bullet pool at its muzzle, firing it once it reaches a random diameter. Sizes of both
 * body and bullet come from a volume V = PI * r^3, so diameter = 2 * (V / PI)^(1/3). Player
 * bullets reduce hp by their volume and the body shrinks to match; hp below zero releases any
 * charging bullet and returns the enemy to its pool.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public GameManager gm;
    public Transform target;
    public Transform bulletPosi;
    public Pool pool;
    public Pool enemyPool;
    public float nextBulletDiameter;
    public bool isGeneratingBullet;
    public Transform bullet;
    public float bulletVolume;
    public float bulletVolumeRatio;
    public float maxHP;
    public float hp;
    public bool onHPChange;
    public float initialVolume;
    /// <summary>
    /// Runs each time the pool reactivates the enemy, so size, hp and charging state start fresh;
    /// with scale 2 the radius is 1 and initialVolume is PI.
    /// </summary>
    private void OnEnable()
    {
        transform.localScale = new Vector3(2, 2, 2);
        float r = transform.localScale.x / 2;
        initialVolume = Mathf.PI * r * r * r;
        hp = maxHP;
        isGeneratingBullet = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        target = gm.player;
        pool = gm.enemyBulletPool;
        enemyPool = gm.enemyPool;
       
    }

    // Update is called once per frame
    void Update()
    {
        //generate bullet
        transform.forward = target.position - transform.position;
        HPHundle();
        if (isGeneratingBullet == true)
        {
            if(bullet.localScale.x < nextBulletDiameter)
            {
                float addition = bulletVolumeRatio * Time.deltaTime;
                bulletVolume += addition;
                float s = 2f * Mathf.Pow((bulletVolume / Mathf.PI), (1f / 3f));
                bullet.localScale = new Vector3(s, s, s) ;
            }
            else
            {
                // Unparenting lets the bullet stop following the enemy; the volume stored on it is
                // its damage, and holding the muzzle in bullet marks that nothing is charging.
                bullet.parent = null;
                bullet.GetComponent<Bullet>().volume = bulletVolume;
                bullet.GetComponent<Bullet>().hasShot = true;
                bullet = bulletPosi;
                isGeneratingBullet = false;
            }
        }
        else
        {
            isGeneratingBullet = true;
            // Target diameter falls in the range 0.25 up to 1.
            nextBulletDiameter = 0.25f + Random.value * (1f - 0.25f);
            bullet = pool.Get(bulletPosi.position, bulletPosi.rotation, this.transform);
            // PI / 1000 gives diameter 2 * (1/1000)^(1/3) = 0.2, matching the starting scale set
            // below.
            bulletVolume = Mathf.PI / (10 * 10 * 10)  ;
            bullet.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        }

    }

    public void Dead()
    {
        if (isGeneratingBullet == true)
        {
            bullet.parent = null;
            bullet.GetComponent<Bullet>().volume = bulletVolume;
            bullet.GetComponent<Bullet>().hasShot = true;
            bullet = bulletPosi;
            isGeneratingBullet = false;
        }
       enemyPool.Put(this.transform);

    }

    public void HPChange(float amount)
    {
        if(amount!= 0)
        {
            onHPChange = true;
            hp += amount;
        }
        // Only strictly negative hp ends the enemy; exactly zero keeps it alive.
        if(hp < 0)
        {
            hp = 0;
            Dead();
        }

    }

    private void HPHundle()
    {
        if(onHPChange == true)
        {
            onHPChange = false;
            // The muzzle is detached while rescaling so it keeps its world position and size.
            // Example: at half hp, s = 2 * 0.5^(1/3) ≈ 1.59, floored at 0.2.
            bulletPosi.parent = null; 
            float s = 2f * Mathf.Pow((hp / maxHP) * initialVolume/ Mathf.PI, (1f / 3f));
            if(s < 0.2f)
            {
                s = 0.2f;
            }
            this.transform.localScale = new Vector3(s, s, s);
            bulletPosi.parent = this.transform;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "PlayerBullet")
        {
            HPChange(- other.GetComponent<Bullet>().volume);
        }
    }
}
