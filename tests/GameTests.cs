/*
 * Drives the example scene frame by frame with xUnit and checks spawning, pooling, movement,
 * aiming, charging and firing bullets, energy, damage, restart and quit against worked numbers.
 * The constructor seeds Random, loads scene 0 and runs one frame, so the scene exists before a
 * test body starts. Run, Look and RunUntil feed keys or mouse motion through Input.Set and then
 * step Engine.Frame, so each test is a sequence of frames whose order matters. All of them share
 * the engine's static state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the example's scene as the program does, then plays it with keys, mouse and frames.
public class GameTests
{
    PlayerWeek9 player;
    GameManager manager;
    Enemy enemy;

    public GameTests()
    {
        // A fixed seed makes the enemy spawn points repeat from run to run.
        Random.InitState(1);
        SceneManager.scenes[0] = Scene.Build;
        SceneManager.LoadScene(0);
        // LoadScene only marks the scene as due; this frame builds it, and the tests rely on one
        // enemy being under enemyParent afterwards.
        Run(1);
        player = Scene.player;
        manager = GameObject.Find("GameManager").GetComponent<GameManager>();
        enemy = manager.enemyParent.GetChild(0).GetComponent<Enemy>();
    }

    /// <summary>
    /// The keys are set before every frame, so a held key reads as pressed only on the first frame
    /// of the run.
    /// </summary>
    static void Run(int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            Input.Set(keys, 0, 0);
            Engine.Frame();
        }
    }

    static void Look(float mouseX, float mouseY)
    {
        Input.Set(new KeyCode[0], mouseX, mouseY);
        Engine.Frame();
    }

    /// <summary>
    /// At most 1000 frames, 20 simulated seconds; the final assert makes a stuck test fail instead
    /// of looping.
    /// </summary>
    static void RunUntil(System.Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Run(1);
        }
        Assert.True(done());
    }

    [Fact]
    public void EnemiesSpawnEveryFiveSecondsUpToEight()
    {
        var spawned = enemy.transform.position;
        Assert.Equal(20, spawned.y);
        Assert.InRange(spawned.x, -50, 50);
        Assert.InRange(spawned.z, -50, 50);
        // With the constructor's frame, 250 frames make 5.00 s and there is still one enemy; the
        // second appears within the next two frames.
        Run(249);
        Assert.Equal(1, manager.enemyParent.childCount);
        Run(2);
        Assert.Equal(2, manager.enemyParent.childCount);
        // Enough health that enemy shots cannot take the player below zero and reload the scene
        // during the 40 s that follow.
        player.maxHP = player.hp = 1000;
        for (int i = 0; i < 2000; i++)
        {
            Run(1);
            Assert.InRange(manager.enemyParent.childCount, 2, 8);
        }
        Assert.Equal(8, manager.enemyParent.childCount);
    }

    [Fact]
    public void KilledEnemyGoesBackToThePoolAndTheNextSpawnReusesIt()
    {
        // A copy of the prefab, with its own bullet position.
        Assert.Equal(enemy.transform, enemy.bulletPosi.parent);
        Run(1);
        // From hp 0.5 to -0.5, below zero, so the enemy is pooled.
        enemy.HPChange(-1);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.Equal(manager.enemyPool.transform, enemy.transform.parent);
        // Another 5 s brings the next spawn, which takes the same object back from the pool with
        // full hp and scale 2.
        Run(250);
        Assert.Same(enemy, manager.enemyParent.GetChild(0).GetComponent<Enemy>());
        Assert.True(enemy.gameObject.activeInHierarchy);
        Assert.Equal(enemy.maxHP, enemy.hp);
        Assert.Equal(2, enemy.transform.localScale.x);
    }

    [Fact]
    public void PlayerWalksRunsTurnsPitchesAndJumpsOnlyFromTheGround()
    {
        var body = player.transform;
        // moveSpeed 5 over 50 frames of 0.02 s walks 5 units; with LeftShift the run multiplier of
        // 2 adds 10 more, to 15.
        Run(50, KeyCode.W);
        Assert.Equal(5, body.position.z, 3);
        Run(50, KeyCode.W, KeyCode.LeftShift);
        Assert.Equal(15, body.position.z, 3);
        // Mouse X 90 at sensitivity 1 turns the body 90 degrees; mouse Y -100 pitches the camera
        // down, held at maxCameraAngle 80.
        Look(90, -100);
        Assert.Equal(90, body.eulerAngles.y, 3);
        Assert.Equal(80, Scene.camera.eulerAngles.x, 3);
        Assert.Equal(90, Scene.camera.eulerAngles.y, 3);
        Run(1, KeyCode.Space);
        Run(10);
        var rigidbody = player.GetComponent<Rigidbody>();
        float rising = rigidbody.velocity.y;
        // In the air a second Space adds no lift: vertical speed only falls, staying between 0 and
        // its earlier value.
        Run(1, KeyCode.Space);
        Assert.InRange(rigidbody.velocity.y, 0, rising);
        Assert.True(body.position.y > 1);
    }

    [Fact]
    public void SpotLiesOnTheNearestHitFacingItsNormal()
    {
        Look(0, -30);
        // The camera is 0.5 above the ground, looking 30 degrees down: the ground is hit 1 away.
        Assert.Equal(0, player.spot.position.y, 3);
        // The ground hit lies cos 30 = 0.866 ahead.
        Assert.Equal(0.866, player.spot.position.z, 3);
        // The spot faces along the ground's normal, straight up.
        Assert.Equal(1, player.spot.forward.y, 3);
        Assert.Equal(0.1, player.spot.localScale.x, 3);
        // Looking 10 degrees down, an enemy in front is hit before the ground behind it.
        enemy.transform.position = new Vector3(0, 0, 2);
        // Pitch ends at -30 + 20 = -10; the enemy's box, scale 2 around z 2, has its front face at
        // z 1, which the ray reaches about 0.5 - tan 10 = 0.32 up, inside the box, while the
        // ground is 0.5 / tan 10, about 2.84, away.
        Look(0, 20);
        Assert.Equal(1, player.spot.position.z, 3);
        // The spot faces along the enemy's front face normal, which points back along -z.
        Assert.Equal(-1, player.spot.forward.z, 3);
    }

    [Fact]
    public void PressCostsEnergyHoldGrowsTheBulletAndReleaseFiresIt()
    {
        Run(50, KeyCode.Mouse0);
        var bullet = player.bulletLeft.GetComponent<Bullet>();
        Assert.Equal(player.transform, bullet.transform.parent);
        // 50 frames of charging reach volume 1.008, and energy falls by exactly that from its
        // maximum of 5.
        Assert.Equal(1.008, player.bulletLeftVolume, 3);
        Assert.Equal(5 - 1.008, player.currentEnergy, 3);
        // The bullet's scale is the cube root of its volume, about 1.0027.
        Assert.Equal(System.Math.Cbrt(1.008), bullet.transform.localScale.x, 3);
        // A frame without Mouse0 releases the shot: it leaves the player, keeps its volume, and
        // bulletLeft is the marker again.
        Run(1);
        Assert.True(bullet.hasShot);
        Assert.Null(bullet.transform.parent);
        Assert.Equal(1.008, bullet.volume, 3);
        Assert.Equal(player.bulletPosiLeft, player.bulletLeft);

        // A 0.2 bullet that stops growing when energy is short; with too little energy, no bullet.
        player.currentEnergy = 0.01f;
        Run(2, KeyCode.Mouse1);
        Assert.Equal(0.2, player.bulletRight.localScale.x, 3);
        // 0.2 cubed is 0.008, the energy taken, which leaves 0.002 of 0.01.
        Assert.Equal(0.002, player.currentEnergy, 4);
        Run(1);
        // 0.005 is below the smallest bullet's 0.008, so pressing makes no bullet and bulletRight
        // stays the marker.
        player.currentEnergy = 0.005f;
        Run(1, KeyCode.Mouse1);
        Assert.Equal(player.bulletPosiRight, player.bulletRight);
    }

    [Fact]
    public void EnergyComesBackAtOnePerSecondUpToMaxAndScalesTheSpinningUI()
    {
        player.currentEnergy = 0.625f;
        Run(1);
        // 0.5 is the cube root of 0.625 / 5 = 0.125.
        Assert.Equal(0.5, player.energyUI.localScale.x, 3);
        Assert.Equal(4.8, player.energyUI.eulerAngles.y, 3);
        Run(50);
        // Over 51 frames at 1 per second: 0.625 + 51 × 0.02 = 1.645.
        Assert.Equal(1.645, player.currentEnergy, 3);
        Run(50, KeyCode.Mouse1);
        Assert.True(player.currentEnergy < 1.645);
        // 6 more seconds refill the rest, and energy stops at maxEnergy.
        Run(300);
        Assert.Equal(player.maxEnergy, player.currentEnergy);
    }

    [Fact]
    public void FiredBulletFliesAtItsSpeedAndGoesBackToItsPoolOnContact()
    {
        Look(0, -30);
        Run(1, KeyCode.Mouse1);
        var bullet = player.bulletRight;
        Run(1);
        var start = bullet.position;
        Run(1);
        // Bullet speed 20 times 0.02 s: 0.4 units each frame.
        Assert.Equal(20 * Time.deltaTime, (bullet.position - start).magnitude, 3);
        RunUntil(() => !bullet.gameObject.activeSelf);
        Assert.Equal(player.pool.transform, bullet.parent);
        // Returned on touching the ground, whose top face is at y 0.
        Assert.Equal(0, bullet.position.y, 0);

        // One still charging stays with the player when it grows into an enemy.
        enemy.transform.position = new Vector3(-1.5f, 0.9f, 2.7f);
        Run(10, KeyCode.Mouse0);
        Assert.True(player.bulletLeft.gameObject.activeSelf);
    }

    [Fact]
    public void EnemyBulletHurtsAndShrinksThePlayerWhoRestartsBelowZero()
    {
        Bullet shot = null;
        RunUntil(() => (shot = Object.FindObjectsOfType<Bullet>().FirstOrDefault(b => b.hasShot)) != null);
        var toPlayer = player.transform.position - enemy.transform.position;
        // After firing, the enemy faces the player.
        Assert.Equal(0, (enemy.transform.forward - toPlayer * (1 / toPlayer.magnitude)).magnitude, 3);
        // Charged as a child of the enemy, the bullet's diameter is relative to the enemy's scale.
        float diameter = shot.transform.localScale.x / enemy.transform.localScale.x;
        Assert.InRange(diameter, enemy.nextBulletDiameter, 1.1);
        Assert.Equal(Mathf.PI * diameter * diameter * diameter / 8, shot.volume, 4);
        RunUntil(() => !shot.gameObject.activeSelf);
        // The player loses the shot's volume from hp 3, and a frame later the body's scale is the
        // cube root of the hp fraction.
        Assert.Equal(3 - shot.volume, player.hp, 4);
        Run(1);
        Assert.Equal(System.Math.Cbrt(player.hp / 3), player.transform.localScale.x, 3);

        // The next hit takes hp below zero; the scene reloads with a new player at full hp 3.
        player.hp = 0.001f;
        RunUntil(() => Scene.player != player);
        Assert.Equal(3, Scene.player.hp);
    }

    [Fact]
    public void PlayerBulletTakesItsVolumeOffTheEnemyWhoDiesBelowZero()
    {
        enemy.transform.position = new Vector3(0, 1, 10);
        Run(10, KeyCode.Mouse0);
        Run(1);
        RunUntil(() => enemy.hp < 0.5f);
        // The 0.208 bullet takes hp 0.5 down to 0.292; a frame later the scale is 2 × cube root of
        // 0.584, about 1.67.
        Assert.Equal(0.5 - 0.208, enemy.hp, 3);
        Run(1);
        Assert.Equal(2 * System.Math.Cbrt(0.292 / 0.5), enemy.transform.localScale.x, 2);

        // Zero does not kill; below zero the enemy fires the bullet it was charging and is pooled.
        RunUntil(() => enemy.isGeneratingBullet);
        // Kept before the killing hit, since dying fires this bullet and detaches it.
        var charging = enemy.bullet;
        enemy.HPChange(-enemy.hp);
        Assert.True(enemy.gameObject.activeSelf);
        enemy.HPChange(-0.01f);
        Assert.False(enemy.gameObject.activeSelf);
        Assert.True(charging.GetComponent<Bullet>().hasShot);
        Assert.Null(charging.parent);
    }

    [Fact]
    public void RRestartsTheSceneAndEscapeQuits()
    {
        Run(1, KeyCode.R);
        // R only requests the reload; this frame builds the new scene.
        Run(1);
        Assert.NotSame(player, Scene.player);
        Assert.Null(GameObject.Find("GameManager").GetComponent<GameManager>().enemyParent.GetChild(0).GetComponent<Enemy>().target);
        // Application.quit is static and may be left set from earlier tests, so it is cleared to
        // show that Escape sets it.
        Application.quit = false;
        Run(1, KeyCode.Escape);
        Assert.True(Application.quit);
    }
}
