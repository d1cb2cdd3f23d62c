using System;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds the arena scene from the game's classes with the values an inspector would
/// hold, and makes the taps, drags and contacts that a player and the physics engine would.
/// </summary>
public class ArenaScene
{
    public const string Name = "Arena";
    public static ArenaScene Current;

    public RB_AIManager Manager;
    public PlayerSelector Selector;
    public PlayerEvent Panel;
    public CameraFollow Camera;
    public ExplosionManager Explosion;
    public GDK_SFXController Sfx;
    public GameObject Out;

    // A new start of the game: the kit loads the save, then the scene loads.
    public static ArenaScene Boot(string saveFolder)
    {
        Engine.Reset();
        GDK_SaveLoad.Folder = saveFolder;
        GDK_SaveLoad.LoadProgress();
        Engine.AddScene(Name, () => Current = new ArenaScene());
        Engine.Load(Name);
        return Current;
    }

    ArenaScene()
    {
        GameObject menu = Ui("MainMenu", null);
        GameObject play = Ui("Gameplay", null);
        play.SetActive(false);
        Manager = new GameObject("RB_AIManager").AddComponent<RB_AIManager>();
        Manager.MMCanvas = menu;
        Manager.GPCanvas = play;
        Manager.Counter = Ui("Counter", play, false);
        Manager.CountDown = Label("CountDown", Manager.Counter);
        Manager.PocketsText = Label("Pockets", play);
        Manager.BallsLeft = Label("BallsLeft", play);
        Manager.Log = Ui("Log", play, false);
        Manager.LogText = Label("LogText", Manager.Log);
        Manager.GameComplete = Ui("GameComplete", play, false);
        Manager.KillsFinal = Label("KillsFinal", Manager.GameComplete);
        Manager.RewardCoins = Label("RewardCoins", Manager.GameComplete);
        Manager.GameLooseObj = Ui("GameLoose", Manager.GameComplete, false);
        Manager.GameLooseText = Label("GameLooseText", Manager.GameLooseObj);
        Manager.GameWinObj = Ui("GameWin", Manager.GameComplete, false);
        Manager.DoubleCoins = Ui("DoubleCoins", Manager.GameComplete, false);
        Manager.AICount = 5;
        Manager.DummyNames = new[] { "Blaze", "Comet", "Dash", "Echo", "Flash", "Gizmo", "Havoc" };

        GameObject bullet = new GameObject("Bullet") { IsPrefab = true };
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<Renderer>();
        Child("Trail", bullet).AddComponent<TrailRenderer>();
        bullet.AddComponent<PB_Bullet>();
        new GameObject("Bullets").AddComponent<SpawnPool>().poolName = "Bullets";

        Manager.AISpawns = Enumerable.Range(0, 5).Select(i => Child("Spawn " + i, null, new Vector3(8f * MathF.Sin(i * 1.2566f), 0f, 8f * MathF.Cos(i * 1.2566f))).transform).ToArray();
        Manager.AIPrefabs = Enumerable.Range(0, 5).Select(i => Top<RB_AI>("AI " + i, bullet, true)).ToArray();

        Panel = Ui("DragPanel", play).AddComponent<PlayerEvent>();
        Selector = new GameObject("PlayerSelector").AddComponent<PlayerSelector>();
        Selector.PlayerPrefabs = Enumerable.Range(0, 3).Select(i => Top<RB_Player>("Top " + i, bullet, false)).ToArray();
        foreach (GameObject p in Selector.PlayerPrefabs)
        {
            p.GetComponent<RB_Player>().p_event = Panel;
            p.SetActive(false);
        }
        Selector.Tops = new[] { 0, 500, 1000 }.Select(price => new TableProperties { Price = price }).ToArray();
        Selector.TopParent = Ui("Tops", menu).transform;
        Selector.TopPrefab = new GameObject("Table", typeof(RectTransform)) { IsPrefab = true };
        Table table = Selector.TopPrefab.AddComponent<Table>();
        table.PriceText = Label("Price", Selector.TopPrefab);
        table.Lock = Ui("Lock", Selector.TopPrefab);
        table.Highlight = Ui("Highlight", Selector.TopPrefab);

        Camera = new GameObject("CameraRig").AddComponent<CameraFollow>();
        Camera.DefaultTarget = new GameObject("ArenaCentre").transform;
        Camera.Target = Camera.DefaultTarget;
        Camera.targetOffset = new Vector3(0f, -12f, 10f);
        GameObject cam = Child("Main Camera", Camera.gameObject);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        GameObject blast = new GameObject("Explosion");
        blast.AddComponent<AudioSource>();
        blast.AddComponent<SphereCollider>().enabled = false;
        Explosion = blast.AddComponent<ExplosionManager>();
        Explosion.Explosion = blast.transform;
        Explosion.Crosshair = Child("Crosshair", blast);
        Explosion.ExplosionEffect = Child("Effect", blast);
        Explosion.ExplosionEffect.SetActive(false);
        Explosion.WarningObj = Ui("Warning", play);
        Explosion.BlastSound = new AudioClip("Blast");

        Sfx = new GameObject("SFXController").AddComponent<GDK_SFXController>();
        Sfx.gameObject.AddComponent<AudioSource>();
        Sfx.Clips = Enum.GetNames(typeof(SoundType)).Select(n => new AudioClip(n)).ToArray();
        Out = new GameObject("Out") { tag = "Out" };
    }

    static GameObject Top<T>(string name, GameObject bullet, bool prefab) where T : RB_Collision, new()
    {
        GameObject g = new GameObject(name) { tag = "RB", IsPrefab = prefab };
        g.AddComponent<Rigidbody>();
        g.AddComponent<AudioSource>();
        g.AddComponent<Animator>();
        g.AddComponent<SphereCollider>();
        T top = g.AddComponent<T>();
        top.CollisionSounds = new[] { new AudioClip("Hit 1"), new AudioClip("Hit 2") };
        top.PocketSound = new AudioClip("Pocket");
        PaintballGun gun = Child("Gun", g).AddComponent<PaintballGun>();
        gun.BulletSpawn = Child("BulletSpawn", gun.gameObject, new Vector3(0f, 0f, 1f)).transform;
        gun.BulletPrefab = bullet;
        string[] colours = { "Red", "Green", "Blue" };
        gun.BulletMaterials = colours.Select(c => new Material(c)).ToArray();
        gun.TrailMaterials = colours.Select(c => new Material(c + " Trail")).ToArray();
        return g;
    }

    static GameObject Child(string name, GameObject parent, Vector3 position = default)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent?.transform);
        g.transform.localPosition = position;
        return g;
    }

    static GameObject Ui(string name, GameObject parent, bool active = true)
    {
        GameObject g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent?.transform);
        g.SetActive(active);
        return g;
    }

    static Text Label(string name, GameObject parent) => Ui(name, parent).AddComponent<Text>();

    // The shown character.
    public RB_Player Player => Selector.PlayerPrefabs.First(p => p.activeSelf).GetComponent<RB_Player>();
    public RB_AI[] AIs => Manager.RB_AIs.OfType<RB_AI>().ToArray();

    // The three calls of the Play button.
    public void Play()
    {
        Selector.InitializePlayer();
        Manager.StartMatch();
        Explosion.InitExplosion();
    }

    // A drag on the panel between two screen points.
    public void Drag(Vector2 from, Vector2 to)
    {
        PointerEventData e = new PointerEventData { pointerEnter = Panel.gameObject, position = from };
        Panel.OnPointerDown(e);
        Panel.OnBeginDrag(e);
        e.position = to;
        Panel.OnDrag(e);
        Panel.OnEndDrag(e);
        Panel.OnPointerUp(e);
    }

    // Two tops touch, as physics reports it to both.
    public void Bump(RB_Collision a, RB_Collision b)
    {
        Vector3 contact = (a.transform.position + b.transform.position) / 2f;
        a.gameObject.SendMessage("OnCollisionEnter", new Collision(b.gameObject, contact));
        b.gameObject.SendMessage("OnCollisionEnter", new Collision(a.gameObject, contact));
    }

    public void KnockOut(RB_Collision top) => top.gameObject.SendMessage("OnCollisionEnter", new Collision(Out, top.transform.position));

    // A top inside the blast, reported only while its collider is on.
    public void Blast(RB_Collision top)
    {
        if (Explosion.sphereCol.enabled) Explosion.gameObject.SendMessage("OnTriggerEnter", top.GetComponent<Collider>());
    }
}
