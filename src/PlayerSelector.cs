/*
 * Builds the character selection. Start first pads the saved unlock list to one flag per
 * PlayerPrefabs entry and creates one Table button per entry. After 1.5 s it shows the saved
 * current character. SetPlayerTop hides every prefab and shows one, and InitializePlayer relies on
 * that call having set CurrentPlayer: it registers that character with the AI manager and points
 * the camera at it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerSelector : MonoBehaviour
{
    public GameObject[] PlayerPrefabs;
    public GameObject TopPrefab;
    public Transform TopParent;
    public TableProperties[] Tops;
    GameObject CurrentPlayer;
    public List<Table> TopButtons = new List<Table>();
    void Start()
    {
        InitializeTopsPlayers();
        InitializeTops();
        StartCoroutine(Activeplayer());
    }

    IEnumerator Activeplayer()
    {
        yield return new WaitForSeconds(1.5f);
        SetPlayerTop(SaveData.Instance.CurrentTop);
    }

    void InitializeTops()
    {
        if (TopButtons.Count > 0)
        {
            TopButtons.Clear();
            TopButtons.TrimExcess();
        }
        for (int i = 0; i < PlayerPrefabs.Length; i++)
        {
            // Tops is read with the same index, so it needs at least as many entries as
            // PlayerPrefabs.
            GameObject obj = Instantiate(TopPrefab, TopParent);
            obj.transform.localScale = Vector3.one;
            TopButtons.Add(obj.GetComponent<Table>());
            obj.GetComponent<Table>().SetProperties(Tops[i], i, null, this);
        }

    }
    public void InitializePlayer()
    {
        AdsManager.HideRavenNativeAd();
        RB_AIManager.Instance.AddToAI(CurrentPlayer.GetComponent<RB_Collision>());
        // The CameraFollow sits on a parent of the MainCamera object, not on the camera itself.
        GameObject.FindGameObjectWithTag("MainCamera").GetComponentInParent<CameraFollow>().Target = CurrentPlayer.transform;
    }

    public void SetPlayerTop(int index)
    {
        for (int i = 0; i < PlayerPrefabs.Length; i++)
        {
            PlayerPrefabs[i].SetActive(false);
        }

        // index must be a valid PlayerPrefabs index; all others stay hidden.
        PlayerPrefabs[index].SetActive(true);
        CurrentPlayer = PlayerPrefabs[index];
        // Drags steer the shown character.
        CurrentPlayer.GetComponent<RB_Player>().p_event.Player_t = CurrentPlayer.transform;
        RB_AIManager.Instance.ButtonPressedSFX();
    }

    public void ResetHighlightTop()
    {
        for (int i = 0; i < TopButtons.Count; i++)
        {
            TopButtons[i].ResetButton();
        }
    }

    void InitializeTopsPlayers()
    {

        GDKSettings.SetTotalTops(PlayerPrefabs.Length);
        // A fresh save unlocks only the first character, e.g. four prefabs give true, false,
        // false, false.
        if (SaveData.Instance.isTopUnlocked.Count == 0)
        {
            for (int i = 0; i < PlayerPrefabs.Length; i++)
            {
                if (i == 0)
                {
                    SaveData.Instance.isTopUnlocked.Add(true);
                }
                else
                {
                    SaveData.Instance.isTopUnlocked.Add(false);
                }
            }
        }
        else if (SaveData.Instance.isTopUnlocked.Count < PlayerPrefabs.Length)
        {
            for (int i = 0; i < PlayerPrefabs.Length; i++)
            {
                // Only missing indices are appended as locked and saved flags are kept; e.g. 2
                // saved flags and 5 prefabs append indices 2 to 4, and a longer list is left as it
                // is.
                if (i > SaveData.Instance.isTopUnlocked.Count - 1)
                {
                    SaveData.Instance.isTopUnlocked.Add(false);
                }
            }
        }
        // Progress is saved on every start, changed or not.
        GDK_SaveLoad.SaveProgress();


    }

}
