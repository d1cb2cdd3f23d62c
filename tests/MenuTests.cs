/*
 * Holds helpers shared with the match tests, which import them with using static, and tests the
 * menu: character buttons, the shop, saving and button sounds. Boot starts ArenaScene with a new
 * temporary save folder unless a folder is given, so reusing a folder acts as a restart on the
 * same save. Parallel test runs are turned off for the whole assembly, since scenes share static
 * state such as SaveData.Instance, Engine and the ad counters.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MenuTests
{
    internal static ArenaScene Boot(string folder = null) => ArenaScene.Boot(folder ?? Directory.CreateTempSubdirectory("arena-tops-test-").FullName);
    /// <summary>
    /// Names of the active character models, that is, the tops being shown.
    /// </summary>
    internal static string[] Shown(ArenaScene s) => s.Selector.PlayerPrefabs.Where(p => p.activeSelf).Select(p => p.name).ToArray();
    /// <summary>
    /// Clip names in the order the component's AudioSource played them.
    /// </summary>
    internal static string[] Played(Component c) => c.GetComponent<AudioSource>().Played.Select(a => a.name).ToArray();

    [Fact]
    public void Menu_has_a_button_per_character_pads_the_unlocks_and_shows_the_saved_top()
    {
        string folder = Directory.CreateTempSubdirectory("arena-tops-test-").FullName;
        ArenaScene s = Boot(folder);
        // At 0.1 s no top is shown yet; the tests wait 1.6 s before expecting the saved one.
        Engine.Run(0.1f);
        Assert.Equal(new[] { "0", "500", "1000" }, s.Selector.TopButtons.Select(t => t.PriceText.text));
        Assert.Equal(new[] { 0, 1, 2 }, s.Selector.TopButtons.Select(t => t.Index));
        Assert.Equal(new[] { true, false, false }, SaveData.Instance.isTopUnlocked);
        Assert.Empty(Shown(s));

        // A save from before the third character: the list is padded and the saved top is shown.
        SaveData.Instance = new SaveData { CurrentTop = 1, isTopUnlocked = { true, true } };
        GDK_SaveLoad.SaveProgress();
        s = Boot(folder);
        Engine.Run(1.6f);
        Assert.Equal(new[] { "Top 1" }, Shown(s));
        Assert.Equal(new[] { false, true, false }, s.Selector.TopButtons.Select(t => t.Highlight.activeSelf));
        GDK_SaveLoad.LoadProgress();
        // Loading again gives three entries, so the padded list was written back to the save.
        Assert.Equal(new[] { true, true, false }, SaveData.Instance.isTopUnlocked);
    }

    [Fact]
    public void Shop_ignores_too_few_coins_buys_with_enough_and_selects_unlocked_tops()
    {
        ArenaScene s = Boot();
        Engine.Run(1.6f);
        Table[] buttons = s.Selector.TopButtons.ToArray();
        // Top 2 costs 1000, more than the 0 coins of a fresh save, so this click changes nothing.
        buttons[2].OnTableClicked();
        Assert.Equal((0, false, 0), (SaveData.Instance.Coins, SaveData.Instance.isTopUnlocked[2], SaveData.Instance.CurrentTop));
        Assert.True(buttons[2].Lock.activeSelf);

        SaveData.Instance.Coins = 600;
        buttons[1].OnTableClicked();
        Assert.Equal((100, true, 1), (SaveData.Instance.Coins, SaveData.Instance.isTopUnlocked[1], SaveData.Instance.CurrentTop));
        Assert.False(buttons[1].Lock.activeSelf);
        Assert.Equal(new[] { "Top 1" }, Shown(s));
        // The refused click and the purchase together leave these three clips, in this order.
        Assert.Equal(new[] { "ButtonPressed", "VirtualItemPurchased", "ButtonPressed" }, Played(s.Sfx));

        // Clicking an owned top selects it at no cost, and the saved coins stay 100.
        buttons[0].OnTableClicked();
        Assert.Equal(new[] { true, false, false }, buttons.Select(t => t.Highlight.activeSelf));
        Assert.Equal(new[] { "Top 0" }, Shown(s));
        GDK_SaveLoad.LoadProgress();
        Assert.Equal((100, true, 0), (SaveData.Instance.Coins, SaveData.Instance.isTopUnlocked[1], SaveData.Instance.CurrentTop));
    }

    [Fact]
    public void Progress_comes_back_on_a_new_start()
    {
        string folder = Directory.CreateTempSubdirectory("arena-tops-test-").FullName;
        Boot(folder);
        Engine.Run(1.6f);
        // These changes exist only in memory until SaveProgress writes them; the second Boot on
        // the same folder reads them back.
        SaveData.Instance.Coins = 520;
        SaveData.Instance.isTopUnlocked[2] = true;
        SaveData.Instance.CurrentTop = 2;
        GDK_SaveLoad.SaveProgress();
        ArenaScene s = Boot(folder);
        Engine.Run(1.6f);
        Assert.Equal((520, 2), (SaveData.Instance.Coins, SaveData.Instance.CurrentTop));
        Assert.Equal(new[] { true, false, true }, SaveData.Instance.isTopUnlocked);
        Assert.Equal(new[] { "Top 2" }, Shown(s));
    }

    [Fact]
    public void Button_sounds_play_the_kits_clip_only_while_the_controller_is_there()
    {
        ArenaScene s = Boot();
        Engine.Run(0.1f);
        s.Manager.ButtonPressedSFX();
        s.Manager.TablePurchasedSFX();
        Assert.Equal(new[] { "ButtonPressed", "VirtualItemPurchased" }, Played(s.Sfx));
        // Once the sound object is destroyed, the call plays nothing and does not throw, and the
        // old AudioSource still lists its two clips.
        Object.DestroyImmediate(s.Sfx.gameObject);
        s.Manager.ButtonPressedSFX();
        Assert.Equal(2, Played(s.Sfx).Length);
    }
}
