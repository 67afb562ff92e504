/*
 * Runs the first-person player: mouse look and Rigidbody movement, two separately charged shots on
 * the left and right mouse buttons, an aiming spot placed where the camera ray hits, and a shared
 * energy store and hp. Each charged shot spends energy as its volume grows, and that volume
 * becomes the damage it deals; energy only refills while neither button is held. Enemy bullets
 * reduce hp by their volume, the body shrinks to the cube root of the remaining share, and hp
 * below zero reloads scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerWeek9 : MonoBehaviour
{
    
        //Field Variable
        private Rigidbody rigi;
        public float moveSpeedMultiplier; 
        public float runMutiplier; //run multiplier
        public float moveSpeed; //move speed
        private float currentMoveSpeed;
        public float jumpForce; 
        private Camera mainCamera;
        public float maxCameraAngle;
        public float cameraSensitivity; //Mouse sensitivity    
        private float cameraRotationX;
        private Vector3 originalPosi; // used for test
        private bool onTheGround = false;
        public Transform aim;
        public Transform bulletPosiLeft;
        public Transform bulletPosiRight;
        public KeyCode runKey = KeyCode.LeftShift; 
        public KeyCode jumpKey = KeyCode.Space;
        public Pool pool;
        public float bulletLeftVolume;
        public float bulletRightVolume;
        public float bulletVolumeRatio;
        public float maxEnergy;
        public float currentEnergy;
        public float minBulletEnergy;
        public Transform bulletLeft;
        public Transform bulletRight;
        public Transform spot;
        public Vector3 spotNormalScale;
        public Transform energyUI;
        public Transform playerBody;
        public float maxHP;
        public float hp;
        public bool onHPChange;
        public float initialVolume;

    private void Awake()
        {
        rigi = GetComponent<Rigidbody>();
        // The camera must be child 0; HPHundle unparents and reparents it while resizing.
        mainCamera = transform.GetChild(0).GetComponent<Camera>(); //get child 0 object's camera component

        currentMoveSpeed = moveSpeed; // initiate the currentMoveSpeed as a normal move speed
        originalPosi = transform.position; //record the original position, not very important. just as a comparison.
        moveSpeedMultiplier = 1;
        // 0.008 is the cost of starting a shot, and its cube root is 0.2, the scale a new bullet
        // starts at.
        minBulletEnergy = 8f / (10 * 10 * 10);
        currentEnergy = maxEnergy;
        spotNormalScale = spot.localScale;
        // Product of the three axis scales, so a unit-scaled player has initialVolume 1.
        initialVolume = transform.localScale.x * transform.localScale.y * transform.localScale.z;
        hp = maxHP;

        }

    // Start is called before the first frame update
    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked; // hidden mouse
        Cursor.visible = false; // make mouse invisble

    }

    // Update is called once per frame
    void Update()
    {
        // AimingSpot runs after both aiming methods, so bullets are pointed at the spot placed on
        // the previous frame.
        Move();
        Settings();
        AimingLeft();
        AimingRight();
        AimingSpot();
        UISystem();
        EnergyHundle();
        HPHundle();
    }

    public void HPChange(float amount)
    {
        if(amount != 0)
        {
            onHPChange = true;
            hp += amount;
        }
        // Only strictly negative hp reloads the scene.
        if(hp < 0)
        {
            hp = 0;
            SceneManager.LoadScene(0);
        }
    }

    private void HPHundle()
    {
        if(onHPChange == true)
        {
            onHPChange = false;
            // The muzzles and camera are detached while rescaling so they keep their world
            // position and size instead of scaling with the body, then reattached.
            bulletPosiLeft.parent = null;
            bulletPosiRight.parent = null;
            mainCamera.transform.parent = null;
            // Example: with initialVolume 1 and half hp, s = 0.5^(1/3) ≈ 0.79; the floor of 0.1
            // keeps the body from vanishing.
            float s = Mathf.Pow((hp/ maxHP) * initialVolume , (1f / 3f));
            if(s < 0.1f)
            {
                s = 0.1f;
            }
            transform.localScale = new Vector3(s, s, s);
            bulletPosiLeft.parent = this.transform;
            bulletPosiRight.parent = this.transform;
            mainCamera.transform.parent = this.transform;
        }
    }
    private void EnergyHundle()
    {
        // Energy refills at 1 per second only while neither button is held; it can pass maxEnergy
        // by one frame's increment, which the else branch clamps back on the next frame.
        if(Input.GetMouseButton(0) == false && Input.GetMouseButton(1) == false)
        {
            if (currentEnergy < maxEnergy)
            {
                currentEnergy += 1 * Time.deltaTime;
            }
            else
            {
                currentEnergy = maxEnergy;
            }
        }
   }

    private void UISystem()
    {
        // Cube root of the energy fraction, so half energy shows at scale about 0.79.
        float s = Mathf.Pow(currentEnergy / maxEnergy, (1f / 3f));
        energyUI.localScale = new Vector3(s, s, s);
        energyUI.Rotate(0, 120 * Time.deltaTime, 0, Space.Self);
    }

    private void AimingSpot()
    {
        // RaycastAll returns hits in no guaranteed order, so the loop below picks the nearest;
        // with nothing within 200 units the spot stays where it was.
        RaycastHit[] hits = Physics.RaycastAll(mainCamera.transform.position, aim.position - mainCamera.transform.position, 200);

        if(hits.Length != 0)
        {
            RaycastHit nearestHit = hits[0];

            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].distance < nearestHit.distance)
                {
                    nearestHit = hits[i];
                }
            }
            spot.position = nearestHit.point;
            spot.forward = nearestHit.normal;
            // Scale grows with distance: at distance 10 the spot has its normal scale, at 20 twice
            // that.
            spot.localScale = spotNormalScale * (nearestHit.distance / 10);
        }

    
    }
    /// <summary>
    /// Press, hold and release of the left button form one shot. Pressing takes a bullet only if
    /// energy covers minBulletEnergy; bulletLeft equals bulletPosiLeft whenever no left bullet is
    /// charging, which the hold and release branches test.
    /// </summary>
    private void AimingLeft()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (currentEnergy >= minBulletEnergy)
            {
                currentEnergy -= minBulletEnergy;
                // Parented to the player so the charging bullet moves with it.
                bulletLeft = pool.Get(bulletPosiLeft.position, bulletPosiLeft.rotation, this.transform);
                bulletLeft.forward = spot.position - bulletLeft.position; // create a bullet follow the bulletPosi
                bulletLeftVolume = minBulletEnergy;
                bulletLeft.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            }
        }
        if (Input.GetMouseButton(0))
        {
            if (bulletLeft != bulletPosiLeft)
            {
                bulletLeft.forward = spot.position - bulletLeft.position; // the bullet always follow the spot
                float add = bulletVolumeRatio * Time.deltaTime;
                // Growth stops, without releasing the bullet, once a frame's increment exceeds the
                // remaining energy.
                if (currentEnergy >= add)
                {
                    bulletLeftVolume += add;
                    currentEnergy -= add;
                    // Scale is the cube root of volume, so 0.008 gives 0.2 and 1 gives 1.
                    float s = Mathf.Pow(bulletLeftVolume, (1f / 3f));
                    bulletLeft.localScale = new Vector3(s, s, s);
                }
                //the bullet became big

            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (bulletLeft != bulletPosiLeft)
            {
                // A released bullet flies on its own; the volume written here is the hp an enemy
                // loses on contact.
                bulletLeft.parent = null;
                bulletLeft.GetComponent<Bullet>().volume = bulletLeftVolume;
                bulletLeft.GetComponent<Bullet>().hasShot = true;
                bulletLeft = bulletPosiLeft;
            }
        

        }
        
    }
    /// <summary>
    /// Mirrors AimingLeft for the right button with its own bullet, volume and muzzle, drawing on
    /// the same energy.
    /// </summary>
    private void AimingRight()
    {
        if (Input.GetMouseButtonDown(1))
        {
            if (currentEnergy >= minBulletEnergy)
            {
                currentEnergy -= minBulletEnergy;
                bulletRight = pool.Get(bulletPosiRight.position, bulletPosiRight.rotation, this.transform);
                bulletRight.forward = spot.position - bulletRight.position; // create a bullet follow the bulletPosi
                bulletRightVolume = minBulletEnergy;
                bulletRight.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            }
        }
        if (Input.GetMouseButton(1))
        {
            if (bulletRight != bulletPosiRight)
            {
                bulletRight.forward = spot.position - bulletRight.position; // the bullet always follow the spot
                float add = bulletVolumeRatio * Time.deltaTime;
                if (currentEnergy >= add)
                {
                    bulletRightVolume += add;
                    currentEnergy -= add;
                    float s = Mathf.Pow(bulletRightVolume, (1f / 3f));
                    bulletRight.localScale = new Vector3(s, s, s);
                }
                //the bullet became big

            }
        }
        if (Input.GetMouseButtonUp(1))
        {
            if (bulletRight != bulletPosiRight)
            {
                bulletRight.parent = null;
                bulletRight.GetComponent<Bullet>().volume = bulletRightVolume;
                bulletRight.GetComponent<Bullet>().hasShot = true;
                bulletRight = bulletPosiRight;
            }
        }
    }

    /// <summary>
    /// R reloads scene 0 and Escape quits the application.
    /// </summary>
    private void Settings()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene(0);
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
    private void Move()
    {       
        if (Input.GetKey(runKey))
        {
            currentMoveSpeed = runMutiplier * moveSpeed;
        }
        else
        {
            currentMoveSpeed = moveSpeed;
        }

        //the camera will move with the body 
        transform.Rotate(0, Input.GetAxis("Mouse X") * cameraSensitivity, 0);
        // Pitch is accumulated separately and clamped to plus or minus maxCameraAngle; yaw comes
        // from the body rotation above.
        cameraRotationX -= Input.GetAxis("Mouse Y") * cameraSensitivity;
        cameraRotationX = Mathf.Clamp(cameraRotationX, -maxCameraAngle, maxCameraAngle);
        mainCamera.transform.eulerAngles = new Vector3(cameraRotationX, mainCamera.transform.eulerAngles.y, 0);

        // Horizontal velocity is replaced every frame while the vertical part is kept, so gravity
        // and jumps carry on; input is clamped to length 1 so diagonal movement is no faster than
        // straight.
        rigi.velocity = new Vector3(0, rigi.velocity.y ,0 ) + Vector3.ClampMagnitude(transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal"), 1) * currentMoveSpeed * moveSpeedMultiplier;

        if (onTheGround) {
            //add jump
            if (Input.GetKeyDown(jumpKey))
            {
                // Adds jumpForce straight to vertical velocity, only while touching an object
                // tagged Ground.
                rigi.velocity += new Vector3(0, jumpForce, 0);
            }
        }

  
    
}

    /// <summary>
    /// This and the next two callbacks keep onTheGround in step with contact against objects tagged
    /// Ground.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Ground")
        {
            onTheGround = true;
          
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.tag == "Ground")
        {
            onTheGround = true;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.tag == "Ground")
        {
            onTheGround = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "EnemyBullet")
        {
            // The enemy bullet's volume is subtracted from hp.
            HPChange(-other.GetComponent<Bullet>().volume);
        }
    }
}
