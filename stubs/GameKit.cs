// Stand-in for the game development kit: save data and its file, settings, the SFX controller and the
// scene fader (its fades are waits: there is no renderer).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveData
{
    public static SaveData Instance = new SaveData();
    public int Coins;
    public List<bool> isTopUnlocked = new List<bool>();
    public int CurrentTop;
    public bool Vibration = true;
}

public static class GDK_SaveLoad
{
    // Outside the checkout; tests point it at a temporary folder.
    public static string Folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "ArenaTops");
    static string SaveFile => Path.Combine(Folder, "save.json");
    static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

    public static void SaveProgress()
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllText(SaveFile, JsonSerializer.Serialize(SaveData.Instance, Json));
    }

    // What the kit does at start-up.
    public static void LoadProgress()
    {
        SaveData.Instance = File.Exists(SaveFile) ? JsonSerializer.Deserialize<SaveData>(File.ReadAllText(SaveFile), Json) : new SaveData();
    }
}

public static class GDKSettings
{
    public static int TotalTops;
    public static void SetTotalTops(int count) => TotalTops = count;
    public static float GetFadeDuration() => 0.5f;
}

public class GameManager
{
    public static GameManager Instance { get; } = new GameManager();
    public bool IsSFXControllerAvailable() => GDK_SFXController.Instance;
}

public enum SoundType { ButtonPressed, VirtualItemPurchased }

public class GDK_SFXController : MonoBehaviour
{
    public static GDK_SFXController Instance;
    // One clip for each SoundType, in its order.
    public AudioClip[] Clips;

    void Awake()
    {
        Instance = this;
    }

    public void PlaySingleSFX(SoundType type)
    {
        GetComponent<AudioSource>().PlayOneShot(Clips[(int)type]);
    }
}

public class Fader : MonoBehaviour
{
    static Fader instance;
    public bool Covered;
    readonly Queue<IEnumerator> steps = new Queue<IEnumerator>();
    bool running;

    public static Fader Instance
    {
        get
        {
            if (!instance)
            {
                GameObject g = new GameObject("Fader");
                instance = g.AddComponent<Fader>();
                DontDestroyOnLoad(g);
            }
            return instance;
        }
    }

    public Fader FadeIn(float duration) => Then(Fade(true, duration));
    public Fader FadeOut(float duration) => Then(Fade(false, duration));
    public Fader LoadLevel(string name) => Then(Load(name));

    // Steps run one after another.
    Fader Then(IEnumerator step)
    {
        steps.Enqueue(step);
        if (!running) StartCoroutine(Run());
        return this;
    }

    IEnumerator Run()
    {
        running = true;
        while (steps.Count > 0)
        {
            IEnumerator step = steps.Dequeue();
            while (step.MoveNext()) yield return step.Current;
        }
        running = false;
    }

    IEnumerator Fade(bool cover, float duration)
    {
        yield return new WaitForSeconds(duration);
        Covered = cover;
    }

    IEnumerator Load(string name)
    {
        SceneManager.LoadScene(name);
        yield return null;
    }
}
