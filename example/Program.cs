// The start: does the engine's and the scene's part. It builds the scene with the game's own
// components, then runs frames with the keys and mouse typed on stdin.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Only registers the builder and marks scene 0 as due; the scene is built by the first
// Engine.Frame call, which then returns true so that scene 0 loaded is printed.
SceneManager.scenes[0] = Scene.Build;
SceneManager.LoadScene(0);
float time = 0;
string line;
// Each input line runs a batch of frames and then prints one state line; the loop ends at end of
// input or once Application.quit is set.
while (!Application.quit && (line = Console.ReadLine()) != null)
{
    // <frames> [KeyCode ...] [MouseX=<v>] [MouseY=<v>]
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var keys = new List<KeyCode>();
    float x = 0, y = 0;
    int frames = 0;
    // The first word must be the frame count; otherwise the whole line is reported, so "W 10"
    // prints unknown: W 10 and runs nothing.
    string unknown = words.Length > 0 && int.TryParse(words[0], out frames) ? null : line;
    foreach (var w in words.Skip(1))
    {
        // A word sets the mouse X or Y motion only if it has the prefix and a number after it; a
        // later MouseX= word replaces an earlier one.
        if (!(w.StartsWith("MouseX=") && float.TryParse(w[7..], out x)) && !(w.StartsWith("MouseY=") && float.TryParse(w[7..], out y)))
        {
            // Enum.TryParse also accepts numbers, so IsDefined is what turns away a number that
            // names no key, such as 99.
            if (Enum.TryParse(w, out KeyCode key) && Enum.IsDefined(key))
            {
                keys.Add(key);
            }
            else
            {
                // Only the last bad word is kept for the message, and the line is dropped without
                // running any frame.
                unknown = w;
            }
        }
    }
    if (unknown != null)
    {
        Console.WriteLine($"unknown: {unknown}");
        continue;
    }
    // Keys and mouse motion are set again before every frame of the batch, so mouse motion adds
    // up, while a held key counts as newly pressed only on the first frame because Input.Next
    // makes it the previous state. Quitting stops the batch at once.
    for (int i = 0; i < frames && !Application.quit; i++)
    {
        Input.Set(keys, x, y);
        if (Engine.Frame())
        {
            Console.WriteLine("scene 0 loaded");
        }
        // Simulated seconds, not wall time: with deltaTime 0.02, a batch of 50 frames adds 1.00.
        time += Time.deltaTime;
    }
    var p = Scene.player;
    // Euler x comes back in 0 to 360; values above 180 are shown below zero, so 350 prints as -10.
    float pitch = Scene.camera.eulerAngles.x;
    Console.Write($"t={time:F2} pos={p.transform.position} yaw={p.transform.eulerAngles.y:F0} pitch={(pitch > 180 ? pitch - 360 : pitch):F0} hp={p.hp:F2} size={p.transform.localScale.x:F2} energy={p.currentEnergy:F2} ui={p.energyUI.localScale.x:F2} spot={p.spot.position}");
    // Only objects active in the hierarchy are found, so pooled or inactive enemies are left out
    // of the line.
    foreach (var e in UnityEngine.Object.FindObjectsOfType<Enemy>())
    {
        Console.Write($" | enemy {e.transform.position} hp={e.hp:F2} size={e.transform.localScale.x:F2}");
    }
    // Bullets with hasShot unset, such as ones still charging, are skipped; the tag tells player
    // shots from enemy shots.
    foreach (var b in UnityEngine.Object.FindObjectsOfType<Bullet>().Where(b => b.hasShot))
    {
        Console.Write($" | {b.gameObject.tag} {b.transform.position} volume={b.volume:F2}");
    }
    Console.WriteLine();
}
if (Application.quit)
{
    Console.WriteLine("quit");
}

// The scene: each object is built inactive, its fields set, and then activated, as a loaded scene would be.
public static class Scene
{
    public static PlayerWeek9 player;
    public static Transform camera;

    /// <summary>
    /// Objects with a parent start active and roots start inactive; children of an inactive root
    /// are not active in the hierarchy, so nothing in the tree gets Awake or OnEnable until the
    /// root is activated after its fields are set.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y, float z)
    {
        var g = new GameObject(name);
        g.SetActive(parent != null);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    // The prefab is registered in Resources under its name.
    static Pool MakePool(string name, GameObject prefab)
    {
        Resources.assets[prefab.name] = prefab;
        // The pool is activated only after prefabAddress is set, so its Awake and OnEnable already
        // see the address.
        var pool = Make(name, null, 0, 0, 0).AddComponent<Pool>();
        pool.prefabAddress = prefab.name;
        pool.gameObject.SetActive(true);
        return pool;
    }

    /// <summary>
    /// The bullet prefab is a root left inactive: it gets no Start or Update and FindObjectsOfType
    /// does not see it, while Instantiate activates each copy.
    /// </summary>
    static GameObject MakeBullet(string tag, string poolName)
    {
        var g = Make(tag, null, 0, 0, 0);
        g.tag = tag;
        // A trigger collider is never pushed out by the physics step; it only raises
        // OnTriggerEnter against non-trigger colliders.
        g.AddComponent<Collider>().isTrigger = true;
        var bullet = g.AddComponent<Bullet>();
        bullet.speed = 20;
        bullet.poolName = poolName;
        return g;
    }

    public static void Build()
    {
        var ground = Make("Ground", null, 0, -0.5f, 0);
        ground.tag = "Ground";
        // Centred at y -0.5 with height 1, the ground's top face lies at y 0.
        ground.transform.localScale = new Vector3(200, 1, 200);
        ground.AddComponent<Collider>();
        ground.SetActive(true);

        // The enemy is only the prefab for the enemy pool: as an inactive root it is never
        // activated here.
        var enemy = Make("Enemy", null, 0, 0, 0);
        enemy.AddComponent<Collider>();
        var e = enemy.AddComponent<Enemy>();
        e.maxHP = 0.5f;
        e.bulletVolumeRatio = 0.5f;
        e.bulletPosi = Make("BulletPosi", enemy.transform, 0, 0, 1.5f).transform;

        // A unit box at y 0.5 rests with its bottom on the ground's top at 0; the overlap there is
        // (1 + 1) / 2 - 1 = 0, which does not count as touching.
        var body = Make("Player", null, 0, 0.5f, 0);
        body.AddComponent<Rigidbody>();
        body.AddComponent<Collider>();
        // At local zero under the body, the camera sits at the body's centre, 0.5 above the
        // ground.
        camera = Make("Camera", body.transform, 0, 0, 0).transform;
        camera.gameObject.AddComponent<Camera>();
        player = body.AddComponent<PlayerWeek9>();
        player.moveSpeed = 5;
        player.runMutiplier = 2;
        player.jumpForce = 5;
        player.maxCameraAngle = 80;
        player.cameraSensitivity = 1;
        player.maxEnergy = 5;
        player.maxHP = 3;
        player.bulletVolumeRatio = 1;
        player.aim = Make("Aim", camera, 0, 0, 1).transform;
        // Each bullet field starts out as the same transform as its position marker.
        player.bulletLeft = player.bulletPosiLeft = Make("BulletPosiLeft", body.transform, -1.5f, 0.4f, 1.5f).transform;
        player.bulletRight = player.bulletPosiRight = Make("BulletPosiRight", body.transform, 1.5f, 0.4f, 1.5f).transform;
        player.pool = MakePool("PlayerBullets", MakeBullet("PlayerBullet", "PlayerBullets"));
        // The spot is a root, so it moves in world space rather than with the player.
        player.spot = Make("Spot", null, 0, 0, 0).transform;
        player.spot.localScale = new Vector3(1, 1, 0.1f);
        player.spot.gameObject.SetActive(true);
        player.energyUI = Make("EnergyUI", null, 0, 0, 0).transform;
        player.energyUI.gameObject.SetActive(true);
        body.SetActive(true);

        // The manager is activated last, once its player, both pools and its enemy parent are set.
        var manager = Make("GameManager", null, 0, 0, 0).AddComponent<GameManager>();
        manager.player = body.transform;
        manager.enemyBulletPool = MakePool("EnemyBullets", MakeBullet("EnemyBullet", "EnemyBullets"));
        // The enemy prefab is registered in Resources under its object name, Enemy.
        manager.enemyPool = MakePool("Enemies", enemy);
        manager.enemyParent = Make("EnemyParent", null, 0, 0, 0).transform;
        manager.enemyParent.gameObject.SetActive(true);
        manager.gameObject.SetActive(true);
    }
}
