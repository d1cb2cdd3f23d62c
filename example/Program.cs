using System;
using System.IO;
using System.Linq;
using UnityEngine;

// The start: the menu, a few taps in the shop, then one match played to its end screen, the double-coins
// button and a replay. It uses a fresh save of its own in a temporary folder.
ArenaScene s = ArenaScene.Boot(Directory.CreateTempSubdirectory("arena-tops-").FullName);
string hud = "";
Watch(2f);
PrintMenu();
Console.WriteLine("> tap the locked top 2 (price 1000) with " + SaveData.Instance.Coins + " coins");
s.Selector.TopButtons[2].OnTableClicked();
Console.WriteLine("> tap the unlocked top 0");
s.Selector.TopButtons[0].OnTableClicked();
PrintMenu();

Console.WriteLine("> Play");
s.Play();
Watch(6f);
Console.WriteLine("state " + s.Manager.CurrentState + ", player at " + s.Player.transform.position);
Console.WriteLine("> drag to the right");
s.Drag(new Vector2(100f, 100f), new Vector2(300f, 101f));
Watch(1f);
Console.WriteLine("player faces " + s.Player.transform.forward + ", now at " + s.Player.transform.position);
RB_AI first = s.AIs[0];
Console.WriteLine("> " + s.Player.name + " bumps " + first.name + ", then " + first.name + " falls out");
s.Bump(s.Player, first);
Watch(0.5f);
s.KnockOut(first);
Watch(1f);
Console.WriteLine("> wait for the blast, with the player and " + s.AIs[0].name + " inside");
for (int i = 0; i < 1000 && !s.Explosion.sphereCol.enabled; i++) Engine.Run(Engine.Step);
s.Blast(s.Player);
s.Blast(s.AIs[0]);
Watch(1.5f);
Console.WriteLine("> " + s.AIs[1].name + " bumps the player, then the player falls out");
s.Bump(s.AIs[1], s.Player);
s.KnockOut(s.Player);
Watch(1f);
Console.WriteLine("state " + s.Manager.CurrentState + ", coins " + SaveData.Instance.Coins);
Console.WriteLine("> double coins");
s.Manager.SHowRewardedVideo();
Watch(0.5f);
Console.WriteLine("coins " + SaveData.Instance.Coins);
Console.WriteLine("> replay");
s.Manager.LoadCurrentLevel();
Engine.Run(1.5f);
s = ArenaScene.Current;
Watch(2f);
PrintMenu();

void PrintMenu()
{
    Console.WriteLine("menu: coins " + SaveData.Instance.Coins + ", shown " + string.Join(",", s.Selector.PlayerPrefabs.Where(p => p.activeSelf).Select(p => p.name)));
    foreach (Table t in s.Selector.TopButtons)
    {
        Console.WriteLine("  [" + t.Index + "] price " + t.PriceText.text + (t.Lock.activeSelf ? " locked" : "") + (t.Highlight.activeSelf ? " selected" : ""));
    }
}

// Runs frames and prints the HUD texts whenever one changes.
void Watch(float seconds)
{
    for (int i = 0; i < Math.Round(seconds / Engine.Step); i++)
    {
        Engine.Run(Engine.Step);
        RB_AIManager m = s.Manager;
        string now = string.Join(" | ", m.CountDown.text, m.LogText.text, "left " + m.BallsLeft.text, "kills " + m.PocketsText.text,
            m.GameLooseText.text, m.KillsFinal.text, "reward " + m.RewardCoins.text);
        if (now != hud) Console.WriteLine("HUD: " + now);
        hud = now;
    }
}
