/*
 * Runs whole matches of ArenaScene on the simulated clock. Each test boots a scene with a fresh
 * save through MenuTests.Boot, waits out the menu and presses Play. It then steps Engine.Run and
 * checks tops, texts, sounds and saved coins. Started and DragRight are the shared setup. Scenes
 * share static state such as SaveData.Instance, AdsManager's counters and Handheld.Vibrations, so
 * tests read those counters before acting and compare the differences.
 */
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;
using static MenuTests;

public class MatchTests
{
    // The menu, Play, and the countdown up to just after GameStart.
    static ArenaScene Started(ArenaScene s = null)
    {
        // A scene passed in keeps the menu changes already made on it, such as a newly chosen
        // character.
        s ??= Boot();
        Engine.Run(1.6f);
        s.Play();
        // The blast test shows the crosshair first appearing between 4.9 s and 5.1 s after Play,
        // so a started match already has its blast cycle running.
        Engine.Run(5.1f);
        return s;
    }

    /// <summary>
    /// A 200-pixel drag to the right with a half-pixel rise; the tests expect it to leave the
    /// player facing +x.
    /// </summary>
    static void DragRight(ArenaScene s) => s.Drag(new Vector2(100f, 100f), new Vector2(300f, 100.5f));

    [Fact]
    public void Play_counts_down_spawns_named_rivals_and_starts_every_top()
    {
        ArenaScene s = Boot();
        Engine.Run(1.6f);
        // The ad counter is static and carries over between tests, so the check is on a rise of
        // one from Play.
        int hidden = AdsManager.NativeAdsHidden;
        s.Play();
        Assert.Equal(hidden + 1, AdsManager.NativeAdsHidden);
        Assert.Same(s.Player.transform, s.Camera.Target);
        Assert.Equal((false, true, true), (s.Manager.MMCanvas.activeSelf, s.Manager.GPCanvas.activeSelf, s.Manager.DoubleCoins.activeSelf));
        List<string> counts = new List<string>(), log = new List<string>();
        for (int i = 0; i < 245; i++)
        {
            Engine.Run(Engine.Step);
            // A text is recorded only when it is non-empty and differs from the last one recorded.
            // A text held over many frames therefore counts once, and so does one shown again
            // after a blank frame.
            foreach ((List<string> l, string t) in new[] { (counts, s.Manager.CountDown.text), (log, s.Manager.LogText.text) })
                if (t != "" && l.LastOrDefault() != t) l.Add(t);
        }
        Assert.Equal(new[] { "3", "2", "1", "GO" }, counts);
        string[] names = s.AIs.Select(a => a.name).ToArray();
        // Each join line carries the rival's place out of five in the order of s.AIs, and the
        // lobby-full line closes the log.
        Assert.Equal(names.Select((n, i) => "<color=red>" + n + "</color> JOINED (" + (i + 1) + "/5)").Append("<color=red>LOBBY FULL !</color>"), log);
        // Assert.Subset takes the superset first, so every rival name must be one of the dummy
        // names in upper case.
        Assert.Subset(s.Manager.DummyNames.Select(n => n.ToUpper()).ToHashSet(), names.ToHashSet());
        Assert.Equal(5, names.Distinct().Count());
        Assert.Equal(s.Manager.AISpawns.Select(t => t.position), s.AIs.Select(a => a.transform.position));
        Assert.Equal("5", s.Manager.BallsLeft.text);
        // The player is the first entry of RB_AIs; with five rivals that list holds six tops, as
        // the replay test checks.
        Assert.Equal(s.Player, s.Manager.RB_AIs[0]);
        // GameStart comes only after the 245 stepped frames plus 0.2 s, and from then on every top
        // moves by itself faster than 1 unit/s.
        Engine.Run(0.2f);
        Assert.Equal(GameState.GameStart, s.Manager.CurrentState);
        Assert.All(s.Manager.RB_AIs, t => Assert.True(t.AutoMove && t.m_Rigidbody.velocity.magnitude > 1f));
    }

    [Fact]
    public void A_drag_turns_the_player_which_moves_along_its_heading_and_fires()
    {
        ArenaScene s = Started();
        DragRight(s);
        Engine.Run(0.1f);
        // After 0.1 s the heading is +x to three decimals and the x velocity equals MoveSpeed.
        Assert.Equal(1f, s.Player.transform.forward.x, 3);
        Assert.Equal(s.Player.MoveSpeed, s.Player.m_Rigidbody.velocity.x, 3);
        Assert.True(s.Player.GetComponentInChildren<PaintballGun>().isFiring);
    }

    [Fact]
    public void Drags_steer_the_shown_top_after_changing_character()
    {
        ArenaScene s = Boot();
        Engine.Run(1.6f);
        // 500 coins is the price of the second character, so this click buys and selects it; the
        // next click goes back to the free first one.
        SaveData.Instance.Coins = 500;
        s.Selector.TopButtons[1].OnTableClicked();
        Engine.Run(0.1f);
        s.Selector.TopButtons[0].OnTableClicked();
        // Started reuses this scene, so the top in play is the one chosen last, and the drag
        // steers it.
        Started(s);
        DragRight(s);
        Assert.Equal("Top 0", s.Player.name);
        Assert.Equal(1f, s.Player.transform.forward.x, 3);
    }

    [Fact]
    public void AI_rivals_chase_at_a_new_speed_every_two_seconds_and_fire()
    {
        ArenaScene s = Started();
        float[] speeds = s.AIs.Select(a => a.CurrentSpeed).ToArray();
        Assert.All(s.AIs, a =>
        {
            Assert.NotNull(a.Target);
            Assert.InRange(a.CurrentSpeed, 3f, 5f);
            Assert.Equal(a.CurrentSpeed, a.m_Rigidbody.velocity.magnitude, 3);
            Assert.True(a.GetComponentInChildren<PaintballGun>().isFiring);
        });
        Engine.Run(2f);
        // Two seconds later at least one of the five speeds has changed.
        Assert.NotEqual(speeds, s.AIs.Select(a => a.CurrentSpeed));
    }

    [Fact]
    public void An_AI_claims_only_the_nearest_free_rival()
    {
        ArenaScene s = Started();
        RB_AI seeker = s.AIs[0];
        List<RB_Collision> tops = s.Manager.RB_AIs;
        // Every top is freed and lined up on the z axis at 4 × i, except tops[2], which is pulled
        // in to z = 2. It is then 2 from both z = 0 and z = 4, nearer to each than any other top.
        for (int i = 0; i < tops.Count; i++)
        {
            tops[i].transform.position = new Vector3(0f, 0f, i == 2 ? 2f : 4f * i);
            tops[i].Occupied = false;
        }
        seeker.gameObject.SendMessage("GetNearestTarget", seeker.transform);
        Assert.Same(tops[2].transform, seeker.Target);
        // The claim marks exactly one top Occupied.
        Assert.Equal(new[] { tops[2] }, tops.Where(t => t.Occupied));
    }

    [Fact]
    public void Guns_fire_painted_pooled_bullets_every_half_second_that_fly_and_go_back()
    {
        ArenaScene s = Started();
        // After 1.1 s the player has three bullets out, which fits one shot at 0 s, 0.5 s and 1 s.
        Engine.Run(1.1f);
        Transform pool = PoolManager.Pools["Bullets"].transform;
        PB_Bullet[] bullets = pool.Cast<Transform>().Select(t => t.GetComponent<PB_Bullet>()).ToArray();
        Assert.Equal(3, bullets.Count(b => b.Shooter == s.Player.name));
        Assert.All(bullets, b => Assert.Equal(b.GetComponent<Renderer>().material.name + " Trail", b.GetComponentInChildren<TrailRenderer>().material.name));
        Assert.All(bullets.Where(b => b.Shooter == s.Player.name), b => Assert.Equal(20f, b.GetComponent<Rigidbody>().velocity.z, 3));
        Engine.Run(3f);
        // Animator triggers are counted as shots across all tops. Fewer pool children than shots
        // means spent bullets went back and were reused, and at least one bullet is still there.
        int shots = s.Manager.RB_AIs.Sum(t => t.GetComponent<Animator>().Triggers.Count);
        Assert.InRange(pool.Cast<Transform>().Count(), 1, shots - 1);
    }

    [Fact]
    public void A_bump_pushes_both_tops_apart_with_a_sound_and_they_move_again_later()
    {
        ArenaScene s = Started();
        RB_Player p = s.Player;
        RB_AI ai = s.AIs[0];
        Vector3 pv = p.m_Rigidbody.velocity, av = ai.m_Rigidbody.velocity;
        s.Bump(p, ai);
        Assert.False(p.AutoMove || ai.AutoMove);
        Assert.Equal((ai.gameObject, p.gameObject), (p.LastCollidedObject, ai.LastCollidedObject));
        // The player's velocity changes by exactly PushbackForce over one step. The rival's change
        // lies between MinForce and MaxForce over one step.
        Assert.Equal(p.PushbackForce * Engine.Step, (p.m_Rigidbody.velocity - pv).magnitude, 3);
        Assert.InRange((ai.m_Rigidbody.velocity - av).magnitude, ai.MinForce * Engine.Step, ai.MaxForce * Engine.Step);
        // Moving the rival by its velocity change takes it farther from the player, so the push
        // points away from the bumper.
        Assert.True(Vector3.Distance(ai.transform.position + (ai.m_Rigidbody.velocity - av), p.transform.position) > Vector3.Distance(ai.transform.position, p.transform.position));
        Assert.Contains(Played(p).Single(), new[] { "Hit 1", "Hit 2" });
        Engine.Run(0.5f);
        Assert.True(p.AutoMove && ai.AutoMove);
    }

    [Fact]
    public void A_knock_out_grows_the_bumper_counts_once_and_removes_the_top()
    {
        ArenaScene s = Started();
        RB_Player p = s.Player;
        RB_AI ai = s.AIs[0];
        int vibrations = Handheld.Vibrations;
        // A top knocked out before anyone bumped it credits no one, so the pockets text stays
        // empty.
        s.KnockOut(s.AIs[1]);
        Assert.Equal("", s.Manager.PocketsText.text);
        s.Bump(p, ai);
        s.KnockOut(ai);
        s.KnockOut(ai);
        Assert.Equal(1.5f, p.m_Rigidbody.mass);
        // The repeated knock-out adds nothing: 5 rivals less the two out leaves "3", the kill
        // count reads "1", and three calls on two distinct tops give two vibrations.
        Assert.Equal(("1", "3"), (s.Manager.PocketsText.text, s.Manager.BallsLeft.text));
        Assert.Equal(vibrations + 2, Handheld.Vibrations);
        Assert.Equal("Pocket", Played(ai).Last());
        Assert.DoesNotContain(ai, s.Manager.RB_AIs);
        Engine.Run(0.1f);
        // This uses the Object-to-bool conversion, which in Unity is false once the object is
        // destroyed. The rival still exists after 0.1 s and is gone by 1.1 s.
        Assert.True(ai);
        Engine.Run(1f);
        Assert.False(ai);
        Assert.Equal(1.15f, p.transform.localScale.x, 3);
    }

    [Fact]
    public void The_blast_roams_then_throws_back_the_tops_inside_once_and_cycles()
    {
        ArenaScene s = Boot();
        Engine.Run(1.6f);
        s.Play();
        ExplosionManager e = s.Explosion;
        // Counting from Play, the warning appears between 4.9 s and 5.1 s. By 11.05 s the blast
        // collider is on and the warning is gone.
        Engine.Run(4.9f);
        Assert.False(e.Crosshair.activeSelf || e.WarningObj.activeSelf);
        Engine.Run(0.2f);
        Assert.True(e.Crosshair.activeSelf && e.WarningObj.activeSelf);
        Engine.Run(5.95f);
        Assert.True(e.sphereCol.enabled);
        Assert.False(e.WarningObj.activeSelf);
        Vector3 pv = s.Player.m_Rigidbody.velocity;
        s.Blast(s.Player);
        Engine.Run(0.5f);
        s.Blast(s.AIs[0]);
        Engine.Run(0.6f);
        s.Blast(s.AIs[1]);
        // The player's z velocity is reversed and multiplied by 2.5.
        Assert.Equal(-2.5f * pv.z, s.Player.m_Rigidbody.velocity.z, 3);
        Assert.True(e.ExplosionEffect.activeSelf);
        Engine.Run(1f);
        // Three tops were blasted, but the blast sound plays once.
        Assert.Equal(new[] { "Blast" }, Played(e));
        Vector3 spot = e.Explosion.position;
        Assert.Equal((System.MathF.Round(spot.x), 12f, System.MathF.Round(spot.z), 1f), (spot.x, spot.y, spot.z, e.Explosion.localScale.x));
        Assert.False(e.sphereCol.enabled);
        // After 4 s more the effect is off, the crosshair is back at scale 0.1 and the hit list is
        // empty, so the cycle has begun again.
        Engine.Run(3f);
        Assert.False(e.ExplosionEffect.activeSelf);
        Engine.Run(1f);
        Assert.True(e.Crosshair.activeSelf);
        Assert.Equal(0.1f, e.Explosion.localScale.x);
        Assert.Empty(e.CollidedTops);
    }

    [Fact]
    public void The_camera_eases_after_the_player_and_goes_back_when_the_player_loses()
    {
        ArenaScene s = Started();
        Engine.Run(3f);
        // After 3 s the camera sits 0.1 to 1 unit from the exact offset position, so it trails the
        // player rather than snapping to it.
        Assert.InRange(Vector3.Distance(s.Camera.transform.position, s.Player.transform.position - s.Camera.targetOffset), 0.1f, 1f);
        s.KnockOut(s.Player);
        Assert.Same(s.Camera.DefaultTarget, s.Camera.Target);
    }

    [Fact]
    public void Only_the_last_rival_out_wins_paying_200_and_30_a_kill()
    {
        ArenaScene s = Started();
        int ads = AdsManager.AdsShown;
        RB_AI[] ais = s.AIs;
        // Only ais[0] was bumped by the player, so only its knock-out is the player's kill.
        s.Bump(s.Player, ais[0]);
        foreach (RB_AI ai in ais.Take(4)) s.KnockOut(ai);
        Assert.Equal(GameState.GameStart, s.Manager.CurrentState);
        s.KnockOut(ais[4]);
        Assert.Equal(GameState.GameWin, s.Manager.CurrentState);
        Assert.True(s.Manager.GameComplete.activeSelf && s.Manager.GameWinObj.activeSelf);
        // A fresh save starts with 0 coins, so 230 = 200 for the win + 30 × 1 kill.
        Assert.Equal(("KILLS : 1", "230", ads + 1), (s.Manager.KillsFinal.text, s.Manager.RewardCoins.text, AdsManager.AdsShown));
        // Knocking the last rival out again after the win pays nothing more, and the saved total
        // stays 230.
        s.KnockOut(ais[4]);
        GDK_SaveLoad.LoadProgress();
        Assert.Equal(230, SaveData.Instance.Coins);
    }

    [Fact]
    public void Losing_pays_30_a_kill_names_the_knocker_and_freezes_the_rivals()
    {
        ArenaScene s = Started();
        // Knocking yourself out with no kills pays 0, and there is nothing to double.
        s.KnockOut(s.Player);
        Assert.Equal((GameState.GameLoose, "YOU KNOCKED YOURSELF OUT", "KILLS : 0", "0"), (s.Manager.CurrentState, s.Manager.GameLooseText.text, s.Manager.KillsFinal.text, s.Manager.RewardCoins.text));
        Assert.False(s.Manager.DoubleCoins.activeSelf);

        s = Started();
        s.Bump(s.Player, s.AIs[0]);
        s.KnockOut(s.AIs[0]);
        // The rival bumps the player after its own knock-out, yet it is still named as the
        // knocker, and the single kill pays 30.
        s.Bump(s.AIs[0], s.Player);
        s.KnockOut(s.Player);
        Assert.Equal(("YOU WERE KNOCKED OUT BY <color=red>" + s.AIs[0].name + "</color>", "30"), (s.Manager.GameLooseText.text, s.Manager.RewardCoins.text));
        Assert.True(s.Manager.DoubleCoins.activeSelf && s.Manager.GameLooseObj.activeSelf);
        GDK_SaveLoad.LoadProgress();
        Assert.Equal(30, SaveData.Instance.Coins);
        // Positions are sampled one step after the loss; over the next 0.5 s no rival moves,
        // drives itself or fires.
        Engine.Run(Engine.Step);
        Vector3[] at = s.AIs.Select(a => a.transform.position).ToArray();
        Engine.Run(0.5f);
        Assert.Equal(at, s.AIs.Select(a => a.transform.position));
        Assert.All(s.AIs, a => Assert.False(a.AutoMove || a.GetComponentInChildren<PaintballGun>().isFiring));
    }

    [Fact]
    public void Double_coins_doubles_the_reward_and_saves_the_extra()
    {
        ArenaScene s = Started();
        foreach (RB_AI ai in s.AIs) s.KnockOut(ai);
        // No bump, so 0 kills and a 200 win; the rewarded video doubles that to 400.
        s.Manager.SHowRewardedVideo();
        Assert.False(s.Manager.DoubleCoins.activeSelf);
        Assert.Equal("400", s.Manager.RewardCoins.text);
        GDK_SaveLoad.LoadProgress();
        Assert.Equal(400, SaveData.Instance.Coins);
    }

    [Fact]
    public void Replay_fades_reloads_the_scene_once_and_the_new_scene_plays()
    {
        ArenaScene s = Started();
        s.KnockOut(s.Player);
        int clicks = Played(s.Sfx).Length;
        s.Manager.LoadCurrentLevel();
        // The second call is ignored: only one click sound is added.
        s.Manager.LoadCurrentLevel();
        Assert.Equal(clicks + 1, Played(s.Sfx).Length);
        // The reload lands between 0.4 s and 0.6 s after the call. The fader still covers the new
        // scene until some point within the following 2 s.
        Engine.Run(0.4f);
        Assert.Same(s, ArenaScene.Current);
        Engine.Run(0.2f);
        ArenaScene next = ArenaScene.Current;
        Assert.NotSame(s, next);
        Assert.True(Fader.Instance.Covered);
        Engine.Run(2f);
        Assert.False(Fader.Instance.Covered);
        Assert.Same(next, ArenaScene.Current);
        next.Play();
        Engine.Run(5.1f);
        Assert.Equal((GameState.GameStart, 6), (next.Manager.CurrentState, next.Manager.RB_AIs.Count));
    }
}
