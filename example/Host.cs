// The host's part, done in the editor by the scene files: builds the two scenes in code, runs frames
// with the keys held and calls GameManager's methods as the UI buttons would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    /// <summary>
    /// Fighters go on this layer, and both combat scripts get the mask 1 &lt;&lt; 8 = 256, so their
    /// box checks find only fighter colliders; the pickups and the HitBox stay on layer 0.
    /// </summary>
    const int PlayerLayer = 8;

    /// <summary>A fresh play session in scene 0; statics start empty, as after a domain reload.</summary>
    public static void Start()
    {
        // Cleared before Engine.Start builds scene 0, so the static holds no GameManager left over
        // from an earlier session.
        GameManager.instance = null;
        // The order gives the build indexes: MainMenu is 0 and GameContent is 1, which is the
        // index SceneManager.LoadScene(1) builds.
        Engine.Start(("MainMenu", BuildMainMenu), ("GameContent", BuildGameContent));
    }

    /// <summary>`N KEY...` holds the keys for N frames; `NAME [INT]` calls that GameManager method, then a frame runs.</summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A first word that parses as an int is a frame count, so "14 d" runs 14 frames with d
        // held and "35" runs 35 frames with no key held.
        if (int.TryParse(words[0], out int frames))
        {
            // Keyboard.Hold marks a key as pressed this frame only if it was up in the frame
            // before, so a held key counts as one press; a second press needs a frame without it
            // between, as in "1 j", "1", "1 j".
            for (int i = 0; i < frames; i++) Engine.Frame(words.Skip(1).ToArray());
        }
        else
        {
            // Every word after the method name must parse as an int, otherwise int.Parse throws; a
            // call with no argument gets an empty array.
            object[] args = words.Skip(1).Select(w => (object)int.Parse(w)).ToArray();
            // GetMethod with no binding flags finds only public methods, so only the public
            // GameManager methods can be called this way.
            typeof(GameManager).GetMethod(words[0]).Invoke(GameManager.instance, args);
            Engine.Frame();
        }
        return Status();
    }

    public static string Status()
    {
        GameManager gm = GameManager.instance;
        // Music objects are made inactive in BuildMainMenu, so this reads "none" until something
        // turns one of them on.
        string music = string.Join(",", gm.audioSource.Where(a => a.gameObject.activeSelf).Select(a => a.name));
        string status = $"t={Time.time:F2} scene={SceneManager.GetActiveScene().name} timer={gm.timer:F2} winner={gm.Winner} hasWinner={gm.hasWinner} music={(music == "" ? "none" : music)}";
        // In MainMenu both lookups give null, so the line holds only the scene, timer and music
        // fields.
        foreach (PlayerHealth health in new[] { Fighter(PlayerRoster.P1), Fighter(PlayerRoster.P2) }.Where(h => h != null))
        {
            PlayerStat stat = gm.playerStat.Find(p => p.playerRoster == health.playerRoster);
            PlayerCombat combat = health.GetComponent<PlayerCombat>();
            // The flag covers both a ground attack and an air attack.
            bool attacking = combat.isAttacking || health.GetComponent<PlayerAirCombat>().isAirAttacking;
            status += $" | {health.playerRoster} z={health.transform.position.z:F2} y={health.transform.position.y:F2} HP={stat.HP} score={stat.score}"
                + (health.isStunned ? " stunned" : "") + (combat.isBlocking ? " blocking" : "")
                + (attacking ? " attacking" : "") + (health.isAirborne ? " airborne" : "");
        }
        return status;
    }

    /// <summary>The fighter of that roster in the GameContent scene, or null elsewhere.</summary>
    public static PlayerHealth Fighter(PlayerRoster roster)
    {
        // FindAnyObjectByType returns the first match on an active object, so a fighter whose
        // object is inactive also gives null.
        MonoBehaviour movement = roster == PlayerRoster.P1 ? UnityEngine.Object.FindAnyObjectByType<FixedPlayer1>() : UnityEngine.Object.FindAnyObjectByType<FixedPlayer2>();
        return movement?.GetComponent<PlayerHealth>();
    }

    static void BuildMainMenu()
    {
        GameObject manager = new GameObject("GameManager");
        // The two sources are listed in the same order as the members of Maps.
        AudioSource[] music = { Child(manager, "Map1").AddComponent<AudioSource>(), Child(manager, "Map2").AddComponent<AudioSource>() };
        GameObject mapSelector = Child(manager, "MapSelector");

        // AddComponent runs Awake at once, before the fields below are set; the GameManager's
        // Start runs only on the next frame, when they are in place.
        GameManager gm = manager.AddComponent<GameManager>();
        gm.playerStat = new List<PlayerStat> { Stat(PlayerRoster.P1), Stat(PlayerRoster.P2) };
        // The timer starts full at 20.
        gm.timerLimiter = gm.timer = 20;
        gm.audioSource = music;
        gm.mapSelector = mapSelector;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.SetActive(false);
        return child;
    }

    static PlayerStat Stat(PlayerRoster roster) =>
        new PlayerStat { playerRoster = roster, HP = 100, groundCombos = Moves("Jab", "Hook", "Uppercut") };

    /// <summary>
    /// Each clip lasts 0.4 s, which is 24 frames at 1/60 s.
    /// </summary>
    static List<AttackMove> Moves(params string[] clips) =>
        clips.Select(c => new AttackMove { animationClip = new AnimationClip { name = c, length = 0.4f } }).ToList();

    static void BuildGameContent()
    {
        GameObject ground = new GameObject("Ground");
        // The box is 1 high and centred at -0.5, so its top is at y = 0, where the fighters' bases
        // start. It spans x -5..5 and z -20..20.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(10, 1, 40);

        GameObject p1 = Fighter("P1", PlayerRoster.P1, -2);
        // The animator is set after AddComponent, so the movement script's Awake has already run
        // without it.
        p1.AddComponent<FixedPlayer1>().m_animator = p1.GetComponent<Animator>();
        p1.AddComponent<Dash>();
        GameObject p2 = Fighter("P2", PlayerRoster.P2, 2);
        p2.AddComponent<FixedPlayer2>().m_animator = p2.GetComponent<Animator>();
        p2.AddComponent<Dash1>();

        Pickup("Mask", ItemType.mask, -5);
        Pickup("Poison", ItemType.poison, 7);

        // HitBox is a trigger at z = 4, on P2's side, so a fighter walking into it gets
        // OnTriggerEnter.
        GameObject hitBox = Box("HitBox", 4, new Vector3(1, 2, 1), true);
        PlayerHitBox hit = hitBox.AddComponent<PlayerHitBox>();
        hit.hitbox = hitBox;
        hit.hitBoxValue = 5;
        hit.duration = 2;

        new GameObject("SfxOpener").AddComponent<SfxOpener>();
        new GameObject("SpawnItem").AddComponent<SpawnItem>();
    }

    /// <summary>A fighter standing on the ground at z, facing the middle; its own movement and dash scripts are added after.</summary>
    static GameObject Fighter(string name, PlayerRoster roster, float z)
    {
        GameObject fighter = Box(name, z, new Vector3(1, 2, 1), false);
        fighter.tag = "Player";
        fighter.layer = PlayerLayer;
        // The direction is normalized: z = -2 gives (0,0,1) toward P2, and z = 2 gives (0,0,-1)
        // toward P1.
        fighter.transform.forward = new Vector3(0, 0, -z);
        fighter.AddComponent<Rigidbody>();
        fighter.AddComponent<Animator>().parameters = new[]
        {
            Param("Speed", AnimatorControllerParameterType.Float), Param("ComboIndex", AnimatorControllerParameterType.Int),
            Param("IsAttacking", AnimatorControllerParameterType.Bool), Param("IsBlocking", AnimatorControllerParameterType.Bool),
            Param("Jump", AnimatorControllerParameterType.Trigger), Param("Dash", AnimatorControllerParameterType.Trigger),
            Param("AttackTrigger", AnimatorControllerParameterType.Trigger), Param("Hit", AnimatorControllerParameterType.Trigger),
            Param("AirAttack1", AnimatorControllerParameterType.Trigger), Param("AirAttack2", AnimatorControllerParameterType.Trigger),
        };
        PlayerCombat combat = fighter.AddComponent<PlayerCombat>();
        combat.playerRoster = roster;
        combat.targetLayer = 1 << PlayerLayer;
        fighter.AddComponent<PlayerHealth>().playerRoster = roster;
        PlayerAirCombat air = fighter.AddComponent<PlayerAirCombat>();
        air.airCombos = Moves("AirSlash", "AirSpike");
        air.targetLayer = 1 << PlayerLayer;
        fighter.AddComponent<PlayerLauncher>();
        return fighter;
    }

    static AnimatorControllerParameter Param(string name, AnimatorControllerParameterType type) =>
        new AnimatorControllerParameter { name = name, type = type };

    static void Pickup(string name, ItemType type, float z)
    {
        // A 1×1×1 trigger, so a fighter overlapping it raises OnTriggerEnter on the pickup's
        // PlayerDetector.
        GameObject pickup = Box(name, z, Vector3.one, true);
        pickup.AddComponent<Item>().itemType = type;
        PlayerDetector detector = pickup.AddComponent<PlayerDetector>();
        detector.score = 10;
        detector.itemOnMap = pickup;
    }

    /// <summary>An object on the ground at z with a box collider of that size resting on its base.</summary>
    static GameObject Box(string name, float z, Vector3 size, bool trigger)
    {
        GameObject box = new GameObject(name);
        box.transform.position = new Vector3(0, 0, z);
        BoxCollider collider = box.AddComponent<BoxCollider>();
        // Lifting the centre by half the height puts the base at the object's y. For example, a
        // size y of 2 gives centre 1 and bounds y 0..2.
        collider.center = new Vector3(0, size.y / 2, 0);
        collider.size = size;
        collider.isTrigger = trigger;
        return box;
    }
}
