using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One character button in the menu: its price, a lock while the top is locked and a highlight on the
/// current top. A tap selects an unlocked top or buys a locked one.
/// </summary>
public class Table : MonoBehaviour
{
    public Text PriceText;
    public GameObject Lock;
    public GameObject Highlight;
    public TableProperties Properties;
    public int Index;
    PlayerSelector selector;

    public void SetProperties(TableProperties properties, int index, object data, PlayerSelector playerSelector)
    {
        Properties = properties;
        Index = index;
        selector = playerSelector;
        PriceText.text = properties.Price.ToString();
        Lock.SetActive(!SaveData.Instance.isTopUnlocked[index]);
        Highlight.SetActive(SaveData.Instance.CurrentTop == index);
    }

    public void ResetButton()
    {
        Highlight.SetActive(false);
    }

    /// <summary>
    /// Called by the button. With too few coins for a locked top nothing changes.
    /// </summary>
    public void OnTableClicked()
    {
        if (SaveData.Instance.isTopUnlocked[Index])
        {
            selector.ResetHighlightTop();
            Highlight.SetActive(true);
            SaveData.Instance.CurrentTop = Index;
            GDK_SaveLoad.SaveProgress();
            selector.SetPlayerTop(Index);
        }
        else if (SaveData.Instance.Coins >= Properties.Price)
        {
            SaveData.Instance.Coins -= Properties.Price;
            SaveData.Instance.isTopUnlocked[Index] = true;
            Lock.SetActive(false);
            RB_AIManager.Instance.TablePurchasedSFX();
            // Selecting it saves the purchase too.
            OnTableClicked();
        }
    }
}
