/*
 * Singleton that runs a match. StartMatch shuffles the names, swaps to the gameplay canvas and
 * starts a countdown. The countdown spawns one AI per prefab at the matching spawn point, then
 * sets GameStart and releases every registered body. RB_AIs holds every live body including the
 * player, so the shown count is one less, and the player wins when an AI removal leaves one entry.
 * At match end a reward is worked out from Pockets, credited and saved, and a completed rewarded
 * video can double it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using RavenInteractive.EasyMonetizer;

public class RB_AIManager : MonoBehaviour {

    public static RB_AIManager Instance { get; private set; }
    public GameState CurrentState;
      
    public GameObject Counter;
    public Text CountDown;

    public Text PocketsText;
    public Text BallsLeft;
    public List<RB_Collision> RB_AIs = new List<RB_Collision>();

    public GameObject Log;
    public Text LogText;

    public GameObject MMCanvas;
    public GameObject GPCanvas;
    public GameObject GameComplete;
    public Text KillsFinal;
    public Text RewardCoins;
    public GameObject GameLooseObj;
    public GameObject GameWinObj;
    public Text GameLooseText;

    public int AICount;
    public GameObject[] AIPrefabs;
    public Transform[] AISpawns;
    bool StartLoadNextScene = false;

    public string[] DummyNames;
    public List<string> ShuffledNames = new List<string>();
    public GameObject DoubleCoins;

    public int Pockets;

    public int Reward;

	// Use this for initialization
	void Awake()
    {
        
        // As this class is the only instance of RB_AIManager, turn it into a SingleTon and make it readable for all other class but writeable only to this one.
        if (Instance != null)
        {
            // A later copy destroys its own object at once, and return keeps it from replacing
            // Instance.
            DestroyImmediate(this.gameObject); return;
        }
        Instance = this;
    }



    void GetRandomNames()
    {
        if (ShuffledNames.Count > 0)
        {
            ShuffledNames.Clear();
            ShuffledNames.TrimExcess();
        }
        // Popping the shuffled stack empties it into ShuffledNames in random order, uppercased for
        // display.
        Stack<string> myDeck = CreateShuffledDeck<string>(DummyNames);
        while (myDeck.Count > 0)
        {
            string randomName = myDeck.Pop();
            ShuffledNames.Add(randomName.ToUpper());
        }
    }

    private void RewardedVideoCompleted()
    {
        // Called from EasyMonetizer when  Rewarded video has been completed 
        print("Rewarded video call back Received. You can give your rewards here !");
        // Each completed video doubles the current Reward, e.g. 260 becomes 520, refreshes the label
        // and credits the extra, as the reward itself was credited at the end of the match.
        SaveData.Instance.Coins += Reward;
        GDK_SaveLoad.SaveProgress();
        Reward = Reward * 2;
        RewardCoins.text = Reward.ToString();
    }

    public void StartMatch() 
    {
        GetRandomNames();
        CurrentState = GameState.None;
        MMCanvas.SetActive(false);
        GPCanvas.SetActive(true);
        StartCoroutine(StartSpawner());
        // The double-coins button is offered only if a rewarded video is ready when the match
        // starts.
        if (EasyMonetizer.Instance != null && EasyMonetizer.Instance.IsRewardedVideoAvailable(0))
        {
            DoubleCoins.SetActive(true);
        }
        else
        {
            DoubleCoins.SetActive(false);
        }
        
    }

    public void SHowRewardedVideo()
    {
        DoubleCoins.SetActive(false);
        EasyMonetizer.Instance.ShowRewardedVideoAd(0);
    }


    void OnEnable()
    {
        // Subscribed only while enabled, so a disabled manager gets no reward callback.
        EasyMonetizer.OnRewardedVideoCompleted += RewardedVideoCompleted;
    }

    void OnDisable()
    {
        EasyMonetizer.OnRewardedVideoCompleted -= RewardedVideoCompleted;
    }

    IEnumerator StartSpawner()
    {
        Counter.SetActive(true);
        Log.SetActive(true);
        CountDown.text = "3";
        yield return new WaitForSeconds(1f);
        // Spawning starts 1 s in and runs beside the countdown, each AI joining 0.2 to 0.5 s after
        // the last.
        StartCoroutine(Spawner());
        CountDown.text = "2";
        yield return new WaitForSeconds(1f);
        CountDown.text = "1";
        yield return new WaitForSeconds(1f);
		CountDown.text = "GO";
        yield return new WaitForSeconds(1f);
        Counter.SetActive(false);
        yield return new WaitForSeconds(1f);
        // Play begins 5 s after StartMatch, after "GO" has shown for a second.
        CurrentState = GameState.GameStart;
        for (int i = 0; i < RB_AIs.Count; i++)
        {
            // Bodies are made kinematic outside GameStart, so they must be made dynamic again
            // before they can move.
            RB_AIs[i].m_Rigidbody.isKinematic = false;
            RB_AIs[i].ResumeAutoMove();
        }
        Log.SetActive(false);
    }

    IEnumerator Spawner()
    {
        bool targetType = Random.value > 0.5f;
        float randWait = 0f;

        for (int i = 0; i < AIPrefabs.Length; i++)
        {
            GameObject obj = Instantiate(AIPrefabs[i], AISpawns[i].position, AISpawns[i].rotation);
            // ShuffledNames and AISpawns are read by the prefab index, so each needs at least as
            // many entries as AIPrefabs.
            obj.name = ShuffledNames[i];
            // i is zero-based, so the first join reads "(1/5)" when AICount is 5.
            LogText.text = "<color=red>" + obj.name + "</color>" + " JOINED" + " (" + (i + 1) + "/" + AICount + ")";
            randWait = Random.Range(0.2f, 0.5f);
            yield return new WaitForSeconds(randWait);
        }

        LogText.text = "<color=red>LOBBY FULL !</color>";
    }

    public void AddToAI(RB_Collision ai)
    {
        RB_AIs.Add(ai);
        // The player is in the list, so 6 registered bodies show "5".
        BallsLeft.text = (RB_AIs.Count-1).ToString();
    }

    public void RemoveFromAI(RB_Collision ai, bool isPlayer = false)
    {
        
        RB_AIs.Remove(ai);
        BallsLeft.text = (RB_AIs.Count-1).ToString();
        // Removing the player passes isPlayer, so only losing an AI can leave the player alone and
        // win.
        if(!isPlayer && RB_AIs.Count == 1)
        {
            GameWin();
        }
    }

    public void AddToPocket()
    {
        Pockets++;
        PocketsText.text = Pockets.ToString();
    }

    public void GameLose(string killer)
    {
        AdsManager.ShowAdvertisement(AdvertisementType.AD1, AdvertisementPlacementName.GamePlay);
        KillsFinal.text = "KILLS : "+Pockets.ToString();
        Reward = 0;
        // Each knockout pays 30, e.g. 4 kills give 120; with no kills there is nothing to double
        // and the button is hidden.
        Reward = Pockets * 30;
        if(Reward == 0)
        {
            DoubleCoins.SetActive(false);
        }
        RewardCoins.text  = Reward.ToString();
        SaveData.Instance.Coins += Reward;
        GDK_SaveLoad.SaveProgress();
        // The camera returns to its default target, as the player's body is about to be destroyed.
        FindObjectOfType<CameraFollow>().SwitchDefault();

        CurrentState = GameState.GameLoose;
        GameComplete.SetActive(true);
        GameLooseObj.SetActive(true);
        // An empty killer means the player went out without a recorded hitter.
        if(killer != string.Empty)
        {
            GameLooseText.text = "YOU WERE KNOCKED OUT BY <color=red>" + killer + "</color>";
        }
        else
        {
            GameLooseText.text = "YOU KNOCKED YOURSELF OUT";
        }
    }

    public void GameWin()
    {
        AdsManager.ShowAdvertisement(AdvertisementType.AD1, AdvertisementPlacementName.GamePlay);
        KillsFinal.text = "KILLS : "+Pockets.ToString();
        CurrentState = GameState.GameWin;
        Reward = 0;
        // A win pays a flat 200 plus 30 per knockout, e.g. 2 kills give 260.
        Reward = 200 + (Pockets * 30);
        if (Reward == 0)
        {
            DoubleCoins.SetActive(false);
        }
        RewardCoins.text = Reward.ToString();
        SaveData.Instance.Coins += Reward;
        GDK_SaveLoad.SaveProgress();
        GameComplete.SetActive(true);
        GameWinObj.SetActive(true);
    }

    public void LoadCurrentLevel()
    {
        // The flag makes repeated presses start only one reload, and time scale is restored in
        // case play was paused.
        if(!StartLoadNextScene)
        {
            Time.timeScale = 1f;
            ButtonPressedSFX();
            StartLoadNextScene = true;
            // Fades out, reloads the active scene by name and fades back in.
            Fader.Instance.
                FadeIn(GDKSettings.GetFadeDuration()).
                LoadLevel(SceneManager.GetActiveScene().name).
                FadeOut(GDKSettings.GetFadeDuration());
        }
    }

    public void ButtonPressedSFX()
    {
        if (GameManager.Instance.IsSFXControllerAvailable())
        {
            // Play button pressed sound.
            GDK_SFXController.Instance.PlaySingleSFX(SoundType.ButtonPressed);
        }
    }

    public void TablePurchasedSFX()
    {
        if (GameManager.Instance.IsSFXControllerAvailable())
        {
            // Play Table Purchased Sound.
            GDK_SFXController.Instance.PlaySingleSFX(SoundType.VirtualItemPurchased);
        }
    }

    static Stack<T> CreateShuffledDeck<T>(IEnumerable<T> values)
    {
        // A new generator is created on each call.
        System.Random myRandom = new System.Random();
        List<T> staging = new List<T>(values);
        Stack<T> deck = new Stack<T>();

        while (staging.Count > 0)
        {
            // Each pass moves one random remaining element onto the stack, so every element is
            // used exactly once; e.g. A, B, C picked as B, C, A pop as A, C, B.
            int index = myRandom.Next(0, staging.Count);
            T value = staging[index];
            staging.RemoveAt(index);
            deck.Push(value);
        }

        return deck;
    }

}
