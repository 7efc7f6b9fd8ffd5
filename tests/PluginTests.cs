/*
 * Drives one shared plugin through the stubbed server. The static constructor starts it under a
 * counting SynchronizationContext, tests add players or raise the money event and key input, and
 * assertions search all the redirected console text. Saw polls because scan reports arrive later.
 * Nothing is reset, so players joined by one test stay in later scans.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Life;
using Life.Network;
using UnityEngine;
using Xunit;

// One class: the plugin is started once, its scan loop never ends, and the server and the console are shared.
public class PluginTests
{
    static readonly StringWriter Output = new StringWriter();
    static readonly DetectCheat90.DetectCheat90 Plugin = new DetectCheat90.DetectCheat90(null);
    static readonly MainThread Main = new MainThread();

    // Stands for the engine's main thread: counts the work handed back to it.
    class MainThread : SynchronizationContext
    {
        public int Posts;

        /// <summary>
        /// After counting, the base Post queues the callback on the thread pool, so work handed
        /// back still runs.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) { Posts++; base.Post(d, state); }
    }

    // A static constructor runs before the first test, so every test plays against a started plugin;
    // enough pool threads keep its scan loop from waiting behind the test runner's.
    static PluginTests()
    {
        Console.SetOut(Output);
        ThreadPool.SetMinThreads(8, 8);
        var runner = SynchronizationContext.Current;
        // Installed only around OnPluginInit, so work the plugin starts there captures Main; the
        // runner's context is put back afterwards.
        SynchronizationContext.SetSynchronizationContext(Main);
        Plugin.OnPluginInit();
        SynchronizationContext.SetSynchronizationContext(runner);
    }

    // Console.SetOut wraps the writer in one that locks on itself.
    static string Text()
    {
        lock (Console.Out) return Output.ToString();
    }

    static bool Saw(string text)
    {
        // Up to 50 tries 100 ms apart, about five seconds, stopping early once the text is found;
        // the last check returns false if it never appeared.
        for (var i = 0; i < 50 && !Text().Contains(text); i++) Thread.Sleep(100);
        return Text().Contains(text);
    }

    static Player Join(string firstname, string lastname, int adminLevel = 0)
    {
        var player = new Player { account = { adminLevel = adminLevel }, character = { Firstname = firstname, Lastname = lastname } };
        Nova.server.Players.Add(player);
        return player;
    }

    [Fact]
    public void StartLogsBannerAndAddsMoneyHandlerOnce()
    {
        Assert.True(Saw("90DetectCheat Made In lorveria"));
        // The stub's delegate field starts null, so this fails unless the plugin attached a
        // handler, and a second attach would give two entries.
        Assert.Single(Nova.server.OnPlayerMoneyEvent.GetInvocationList());
        Assert.True(Main.Posts > 0);
    }

    [Fact]
    public void ScanReportsVanishedPlayer()
    {
        Join("Scan", "Vanished").setup.NetworkisVanished = true;
        Assert.True(Saw("Le joueur Scan Vanished !! Cheat !! : <#e72e2e>Vanish"));
    }

    [Fact]
    public void ScanGoesOnAfterAPassThrows()
    {
        var broken = Join("No", "Identity");
        // Meant to make a scan pass throw on this player; half a second lets passes meet it before
        // it is removed.
        broken.conn.identity = null;
        Thread.Sleep(500);
        Nova.server.Players.Remove(broken);
        Join("After", "Throw").setup.isEditorMode = true;
        Assert.True(Saw("Le joueur After Throw !! Cheat !! : <#e72e2e>EditorMode"));
    }

    [Fact]
    public void MoneyEventAboveFiveMillionAlertsAdmins()
    {
        // 5,000,001 is one above five million; the sender is not in the server's list.
        Nova.server.OnPlayerMoneyEvent(new Player { character = { Firstname = "Rich", Lastname = "Sender" } }, 5000001, "virement");
        Assert.True(Saw("Le joueur Rich Sender à transférer + de 5M"));
    }

    [Fact]
    public void KeyPressReportsSavesAndLogsOddScale()
    {
        var player = new Player { character = { Firstname = "Small", Lastname = "Scale" }, setup = { transform = { localScale = new Vector3(0.5f, 1, 1) } } };
        Plugin.OnPlayerInput(player, KeyCode.E, false);
        Assert.True(Saw("Le joueur Small Scale !! Cheat !! : <#e72e2e>Joueur en Vanish"));
        Assert.True(Saw("Joueur Small Scale sauvegardé"));
        // The localhost comes from the stub player's connection, whose identity points back to
        // that connection.
        Assert.True(Saw("Le joueur Small Scale<#e72e2e>(localhost<#e72e2e>) a été détecté comme potentielle cheater"));
    }

    [Fact]
    public void ChecksSpareAdminsLimitsAndNullNames()
    {
        var admin = Join("Admin", "Spared", 1);
        admin.setup = new PlayerSetup { isVanished = true, NetworkisVanished = true, isEditorMode = true, NetworkisEditorMode = true, isAdminService = true };
        admin.setup.transform.localScale = Vector3.zero;
        admin.character.Money = admin.character.Bank = 60000000;
        var exact = Join("Exact", "Limit");
        // Exactly 50,000,000 in both must give no line (checked below), while Marker Last at
        // 50,000,001 is reported.
        exact.character.Money = exact.character.Bank = 50000000;
        Join(null, "Nullname");
        Join("Emptylast", "");
        Join("Marker", "Last").character.Bank = 50000001;
        Nova.server.OnPlayerMoneyEvent(exact, 5000000, "virement");
        Plugin.OnPlayerInput(Join("Normal", "Scale"), KeyCode.E, false);
        var adminScale = Join("Admin", "Scale", 1);
        adminScale.setup.transform.localScale = new Vector3(2, 2, 2);
        Plugin.OnPlayerInput(adminScale, KeyCode.E, false);

        // Awaited first, so the absence checks below run only after a pass has reported the
        // last-joined player.
        Assert.True(Saw("Le joueur Marker Last !! Cheat !! : <#e72e2e>Abus d'argent !!!!"));
        // GetFullName with an empty last name yields "Emptylast ", hence the two spaces before !!.
        Assert.True(Saw("Le joueur Emptylast  !! Cheat !! : <#e72e2e>Nom Mod"));
        var lines = Text().Split('\n');
        Assert.All(lines.Where(l => l.Contains("Admin Spared")), l => Assert.EndsWith("<#e72e2e> Vanish", l.TrimEnd()));
        // Assert.All passes on no lines, so this makes sure the spared admin was reported at all.
        Assert.Contains(lines, l => l.Contains("Admin Spared"));
        Assert.DoesNotContain(lines, l => l.Contains("Exact Limit") || l.Contains("Nullname") || l.Contains("Normal Scale") || l.Contains("Admin Scale"));
    }
}
