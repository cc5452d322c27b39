/*
 * Drives the example game end to end with xUnit: each test boots a scene by index with
 * Program.Boot, types command lines through Program.Type as a player would, then checks scene
 * names, network roles, lobby and relay service contents, UI text and static game values. The
 * constructor resets the engine and the static fields before every test and sends Console output
 * into a buffer that assertions search. Scenarios with two machines start a second process of the
 * same assembly through Other, which reads and writes the same services file. Parallel test runs
 * are turned off at assembly level because the statics, the environment variable and Console are
 * shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Cinemachine;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example's scenes afresh, with its own services file, and types lines as a player would.</summary>
public class GameTests
{
    /// <summary>
    /// Collects everything written to Console once the constructor has redirected it; xUnit builds
    /// a new instance for each test, so each test searches only its own output.
    /// </summary>
    readonly StringWriter printed = new StringWriter();

    /// <summary>
    /// Runs before every test, since xUnit creates the class anew for each one.
    /// </summary>
    public GameTests()
    {
        // A new file name from a fresh Guid keeps lobbies and relays from earlier tests out of
        // this one, which Lobbies().Single() relies on; child processes started by Other inherit
        // this variable and so share the file.
        Environment.SetEnvironmentVariable("LOBBY_SERVICES_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
        // The values below are static and would otherwise carry over from the last test; later
        // assertions count from them, e.g. 35 loaded and 50 in reserve give "34 / 50" after one
        // shot.
        Engine.Reset();
        HealthBar.Hp = 100;
        ArmorBar.Armor = 0;
        Gun.numBullet = 35;
        Gun.MagazineBullet = 50;
        PlayerStatus.startPlayermode = PlayerStatus.StartMode.host;
        // Must come last so that only output produced during the test lands in the buffer.
        Console.SetOut(printed);
    }

    /// <summary>
    /// Lines are typed strictly in order; later lines such as "wait" depend on the state earlier
    /// ones left.
    /// </summary>
    static void Type(params string[] lines)
    {
        foreach (string line in lines) Program.Type(line);
    }

    /// <summary>
    /// If no object has the name, GetComponent is called on null and the test fails with a null
    /// reference.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Blocks on the async query so synchronous tests can read the lobby list directly.
    /// </summary>
    static List<Lobby> Lobbies() => LobbyService.Instance.QueryLobbiesAsync().GetAwaiter().GetResult().Results;
    /// <summary>
    /// Yields names in the lobby's player order, which the tests use as host first, joiner second.
    /// </summary>
    static IEnumerable<string> Names(Lobby lobby) => lobby.Players.Select(p => p.Data["PlayerName"].Value);
    /// <summary>Another player's object on this machine: a copy of the player, not spawned and so not owned here.</summary>
    static GameObject OtherPlayer() => UnityEngine.Object.Instantiate(GameObject.Find("Player"));

    /// <summary>Runs a second example process on the same services file: the other player's machine.</summary>
    static string Other(params string[] lines)
    {
        // Starts the compiled example again under dotnet, with both pipes redirected so the lines
        // can be fed in and the output read back.
        Process p = Process.Start(new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true });
        foreach (string line in lines) p.StandardInput.WriteLine(line);
        // Closing input marks the end of the lines so the child can finish; the output is read
        // fully before WaitForExit so a full pipe cannot stall both processes.
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        // Returns the word after the first "Code: " in the child's output, or an empty string when
        // there is none.
        return Regex.Match(output, @"Code: (\w+)").Groups[1].Value;
    }

    [Fact]
    public void StartupLoadsTheMainMenu()
    {
        // Scene index 0 is expected to be the main menu.
        Program.Boot(0);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("StartGame"));
    }

    /// <summary>
    /// The menu button starts as host, while the "client" command starts as client only; both must
    /// reach the map with a spawned player.
    /// </summary>
    [Theory]
    [InlineData("click StartGame.CreateGame", true)]
    [InlineData("client", false)]
    public void CreateGameOrClientCommandLoadsTheMapAndStarts(string line, bool host)
    {
        Program.Boot(1);
        Type(line);
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
        Assert.True(NetworkManager.Singleton.IsClient);
        Assert.Equal(host, NetworkManager.Singleton.IsHost);
        Assert.True(Find<NetworkObject>("Player").IsSpawned);
    }

    [Fact]
    public void ExitGameQuits()
    {
        Program.Boot(1);
        Type("click StartGame.ExitGame");
        Assert.True(Engine.quit);
        Assert.Contains("[quit]", printed.ToString());
    }

    [Fact]
    public void ProfileNameIsUsedByTheNextLobby()
    {
        Program.Boot(1);
        // The name must be set before CreateLobby, since the lobby records it when it is created.
        Type("set Name Bob", "click SetProfile.SetProfileName", "CreateLobby");
        Assert.Equal(new[] { "Bob" }, Names(Lobbies().Single()));
    }

    [Fact]
    public void HostLobbyCommands()
    {
        Program.Boot(1);
        Type("CreateLobby", "UpdateLobby HardMode", "ListLobby");
        Assert.Contains("Test1 4HardMode", printed.ToString());
        // The second process joins by the lobby code, making two players.
        Other("JoinLobby " + Lobbies().Single().LobbyCode);
        Assert.Equal(2, Lobbies().Single().Players.Count);
        // The wait lets a poll pass first; index 1 is the joiner, after the host at index 0.
        Type("wait 1.2", "KickPlayer 1");
        Assert.Single(Lobbies().Single().Players);
        // After deletion the host's later polls must not log a missing lobby.
        Type("DeleteLobby", "wait 1.2");
        Assert.Empty(Lobbies());
        Assert.DoesNotContain("Lobby not found", printed.ToString());
    }

    [Fact]
    public async Task JoinerLobbyCommands()
    {
        // Ann's process creates the lobby and returns its code, which Bob types into the join
        // field.
        string code = Other("set Name Ann", "click SetProfile.SetProfileName", "CreateLobby");
        Program.Boot(1);
        Type("set Name Bob", "click SetProfile.SetProfileName", "set JoinCode " + code, "click StartGame.JoinInLobby", "PrintPlayer");
        Assert.Equal(new[] { "Ann", "Bob" }, Names(Lobbies().Single()));
        Assert.Contains(" Bob\n", printed.ToString());
        Type("LeaveLobby");
        Assert.Equal(new[] { "Ann" }, Names(Lobbies().Single()));
        // After Bob has left, the test writes a StartGame value to the lobby itself; his next poll
        // must not pick it up.
        await LobbyService.Instance.UpdateLobbyAsync(Lobbies().Single().Id, new UpdateLobbyOptions { Data = new() { ["StartGame"] = new DataObject(DataObject.VisibilityOptions.Member, "GONE") } });
        Type("wait 1.2");
        Assert.DoesNotContain("GONE", printed.ToString());
    }

    [Fact]
    public void UnknownLobbyCodeIsLoggedAndTheGameGoesOn()
    {
        Program.Boot(1);
        // A bad code is logged, and the menu still works afterwards.
        Type("JoinLobby NOSUCH", "click StartGame.CreateGame");
        Assert.Contains("No lobby has the code NOSUCH", printed.ToString());
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public async Task HostStartsTheGameThroughTheRelayAndItsPollDoesNotJoin()
    {
        Program.Boot(1);
        // After StartGame and two seconds, the lobby's StartGame data holds a relay join code.
        Type("CreateLobby", "StartGame", "wait 2");
        string code = Lobbies().Single().Data["StartGame"].Value;
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
        Assert.True(NetworkManager.Singleton.IsHost);
        // Joining that code must give the allocation the transport already holds, so the host runs
        // on that relay.
        Assert.Equal((await RelayService.Instance.JoinAllocationAsync(code)).AllocationId, Find<UnityTransport>("NetworkManager").RelayData.AllocationId);
        // The host's own poll sees the same code but must not try to join it.
        Assert.DoesNotContain("cannot start", printed.ToString());
    }

    [Fact]
    public async Task JoinersPollJoinsTheRelayAsClient()
    {
        // Other returns the lobby code from the host process's output.
        string code = Other("CreateLobby", "StartGame");
        Program.Boot(1);
        Type("JoinLobby " + code, "wait 2");
        string relayCode = Lobbies().Single().Data["StartGame"].Value;
        Assert.True(NetworkManager.Singleton.IsClient);
        Assert.False(NetworkManager.Singleton.IsHost);
        Assert.Equal((await RelayService.Instance.JoinAllocationAsync(relayCode)).AllocationId, Find<UnityTransport>("NetworkManager").RelayData.AllocationId);
    }

    [Fact]
    public void RelayCommands()
    {
        Program.Boot(1);
        // An unknown relay code is logged and leaves this machine offline.
        Type("joinRelay NOSUCH");
        Assert.Contains("No relay has the join code NOSUCH", printed.ToString());
        Assert.False(NetworkManager.Singleton.IsClient);
        Type("createRelay");
        // createRelay's join code is taken as the last line printed.
        string code = printed.ToString().Trim().Split('\n').Last();
        Type("joinRelay " + code);
        Assert.True(NetworkManager.Singleton.IsClient);
    }

    [Fact]
    public void PlayerTableListsTheLobbysPlayers()
    {
        string code = Other("set Name Ann", "click SetProfile.SetProfileName", "CreateLobby");
        Program.Boot(1);
        // Window 1 shows the player table; the short wait lets it fill.
        Type("set Name Bob", "click SetProfile.SetProfileName", "JoinLobby " + code, "click LoadWindow.PickLoadWindow 1", "wait 0.1");
        Transform table = GameObject.Find("PlayerTable").transform;
        // Only active rows count, in child order.
        Transform[] rows = Enumerable.Range(0, table.childCount).Select(table.GetChild).Where(t => t.gameObject.activeSelf).ToArray();
        Assert.Equal(new[] { "Ann", "Bob" }, rows.Select(r => r.Find("PlayerName_text").GetComponent<TextMeshProUGUI>().text));
        // Rows step down by 50 units: Ann at 0, Bob at -50.
        Assert.Equal(new[] { 0f, -50f }, rows.Select(r => r.position.y));
    }

    [Fact]
    public void SettingsAndWindows()
    {
        Program.Boot(1);
        // The slider level of 0.1 is expected to show in the mixer as -20.
        Type("set Screen 2", "click SettingMenu.setScreen", "set FullScreen true", "click SettingMenu.setFullScreen", "click MusicMenuControl.setLevel 0.1");
        Assert.Contains("[screen] 1920x1080 full screen False", printed.ToString());
        Assert.Contains("[screen] 1920x1080 full screen True", printed.ToString());
        Assert.Contains("[mixer] MusicMenu -20", printed.ToString());
        // The first dropdown option is expected in angle brackets.
        Assert.Equal("<1920x1080>", Find<TMP_Dropdown>("Screen").options[0].text);
        // Window 5 is out of range and is logged, while window 2 stays open.
        Type("click LoadWindow.PickLoadWindow 2", "click LoadWindow.PickLoadWindow 5", "wait 0.1");
        Assert.Contains("index Windows out of range", printed.ToString());
        Assert.NotNull(GameObject.Find("Settings"));
        Assert.Null(GameObject.Find("Menu"));
    }

    [Fact]
    public void PlayerMovesTurnsAndIsFollowedByTheCamera()
    {
        Program.Boot(2);
        Transform player = GameObject.Find("Player").transform;
        // Holding W for 0.5 s moves x from 0 to -3.5, i.e. 7 units a second along the player's
        // facing of (-1, 0, 0).
        Assert.Equal(new Vector3(0, 0, 2), player.position);
        Type("hold W 0.5");
        Assert.Equal(new Vector3(-3.5f, 0, 2), player.position);
        Assert.Equal(new Vector3(-1, 0, 0), player.forward);
        Assert.Equal(1, player.GetComponent<Animator>().GetFloat("Speed"));
        Assert.Same(player.Find("Target"), Find<CinemachineVirtualCamera>("Camera").LookAt);
    }

    [Fact]
    public void HealthAndArmorKeysMoveTheBars()
    {
        Program.Boot(2);
        // From 100 health and 0 armor: K costs 5 health, X adds 20 armor, the second K takes 5 of
        // it, giving 15 armor and 95 health.
        Type("key K", "key X", "key K", "wait 1");
        Assert.Equal((15f, 95f), (ArmorBar.Armor, HealthBar.Hp));
        Assert.Equal("Health95%", Find<TextMeshProUGUI>("HealthText").text);
        // Fills are the values over 100, so 0.95 and 0.15; rounding hides float error.
        Assert.Equal((0.95f, 0.15f), (MathF.Round(Find<Image>("HealthFill").fillAmount, 2), MathF.Round(Find<Image>("ArmorFill").fillAmount, 2)));
    }

    [Fact]
    public void DamageTakesArmorFirstAndEverythingIsClamped()
    {
        Program.Boot(2);
        // With 10 armor, one K takes 5 armor and leaves health at 100.
        ArmorBar.Armor = 10;
        Type("key K");
        Assert.Equal((5f, 100f), (ArmorBar.Armor, HealthBar.Hp));
        (ArmorBar.Armor, HealthBar.Hp) = (0, 4);
        // With 4 health and no armor, K stops health at 0 rather than going negative.
        Type("key K");
        Assert.Equal(0, HealthBar.Hp);
        HealthBar.Hp = 90;
        ArmorBar.Armor = 90;
        // From 90 each, Z and X both stop at 100.
        Type("key Z", "key X");
        Assert.Equal((100f, 100f), (ArmorBar.Armor, HealthBar.Hp));
    }

    [Fact]
    public void GunShootsRunsDryAndReloads()
    {
        Program.Boot(2);
        OtherPlayer();
        // One shot leaves 34 loaded and the reserve untouched; the wait lets the bullet appear.
        Type("key Mouse0", "wait 0.02");
        Assert.Equal("34 / 50", Find<TextMeshProUGUI>("AmmoText").text);
        Assert.NotNull(GameObject.Find("Bullet(Clone)"));
        // An empty magazine makes the shot log out of ammo; R and 1.1 s then move 35 from the
        // reserve of 50, leaving 15.
        Gun.numBullet = 0;
        Type("key Mouse0", "key R", "wait 1.1");
        Assert.Contains("[sound] Out of ammo", printed.ToString());
        Assert.Equal("35 / 15", Find<TextMeshProUGUI>("AmmoText").text);
    }

    [Theory]
    [InlineData(5, 10, 15, 0)]
    [InlineData(5, 0, 5, 0)]
    public void ReloadWithAShortOrEmptyReserve(int loaded, int reserve, int loadedAfter, int reserveAfter)
    {
        Program.Boot(2);
        (Gun.numBullet, Gun.MagazineBullet) = (loaded, reserve);
        Type("key R", "wait 1.1");
        Assert.Equal((loadedAfter, reserveAfter), (Gun.numBullet, Gun.MagazineBullet));
    }

    [Fact]
    public void EnemyDiesAndDropsTheRolledLoot()
    {
        Program.Boot(2);
        Enemy enemy = Find<Enemy>("Enemy");
        // Three loot ranges are expected: 0–29, 30–59 and 60–79.
        Assert.Equal(new float[] { 0, 29, 30, 59, 60, 79 }, enemy.itemToSpawn.SelectMany(l => new[] { l.minSpawnProb, l.maxSpawnProb }));
        // The first two ranges become unreachable and the third covers 0–99, so any roll in that
        // span drops armor.
        enemy.itemToSpawn[0].maxSpawnProb = enemy.itemToSpawn[1].maxSpawnProb = -1;
        (enemy.itemToSpawn[2].minSpawnProb, enemy.itemToSpawn[2].maxSpawnProb) = (0, 99);
        // Two damage leaves the enemy alive; one more kills it.
        Type("SpawnArmor", "click Enemy.TakeDamage 2");
        Assert.NotNull(GameObject.Find("Enemy"));
        Type("click Enemy.TakeDamage 1");
        Assert.Null(GameObject.Find("Enemy"));
        // After skipping the first vest found, one is expected at the origin unspawned and a
        // spawned drop at (0, 1, -6).
        Assert.Equal(new[] { (Vector3.zero, false), (new Vector3(0, 1, -6), true) },
            UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.name == "ArmorVest(Clone)").Skip(1).Select(t => (t.position, t.GetComponent<NetworkObject>().IsSpawned)));
    }

    [Fact]
    public void ARollOutsideEveryRangeDropsNothing()
    {
        Program.Boot(2);
        Enemy enemy = Find<Enemy>("Enemy");
        // Every range is unreachable, so death must add no network object.
        foreach (Loot loot in enemy.itemToSpawn) loot.maxSpawnProb = -1;
        int before = UnityEngine.Object.FindObjectsOfType<NetworkObject>().Length;
        Type("click Enemy.TakeDamage 3");
        Assert.Null(GameObject.Find("Enemy"));
        Assert.Equal(before, UnityEngine.Object.FindObjectsOfType<NetworkObject>().Length);
    }

    [Fact]
    public void KeepSpawnsTestspawnAndTakesPickups()
    {
        Program.Boot(2);
        HealthBar.Hp = 50;
        // The unowned copy stands on the ammo box; the reserve must stay at 50, so only this
        // machine's player collects.
        OtherPlayer().transform.position = GameObject.Find("AmmoBox(Clone)").transform.position;
        Type("wait 0.02");
        Assert.Equal(50, Gun.MagazineBullet);
        // T spawns a network object; walking over the pickups adds 10 reserve, 20 health and 20
        // armor.
        Type("key T", "hold W 1.5");
        Assert.True(Find<NetworkObject>("testspawn(Clone)").IsSpawned);
        Assert.Equal((60, 70f, 20f), (Gun.MagazineBullet, HealthBar.Hp, ArmorBar.Armor));
        Assert.Null(GameObject.Find("AmmoBox(Clone)"));
    }

    [Fact]
    public void InventoryPicksUpShowsRemovesAndUsesWeapons()
    {
        Program.Boot(2);
        // Walking back picks up AUG then Ak12, in that order.
        Type("hold S 1.5");
        Assert.Equal(new[] { "AUG", "Ak12" }, Inventory.instance.items.Select(i => i.name));
        Assert.Null(GameObject.Find("AUG"));
        // Using the first slot shows only the aug weapon.
        Type("click InventorySlot.UseItem");
        Assert.NotNull(GameObject.Find("aug"));
        Assert.Null(GameObject.Find("ak12"));
        // After removing the first item, Ak12 moves up and using it swaps weapons.
        Type("click InventorySlot.RemoveI", "click InventorySlot.UseItem");
        Assert.Null(GameObject.Find("aug"));
        Assert.NotNull(GameObject.Find("ak12"));
        InventorySlot[] slots = UnityEngine.Object.FindObjectsOfType<InventorySlot>();
        Assert.Equal("Ak12 icon", slots[0].Icon.sprite.name);
        // The empty second slot hides its icon and disables its remove button.
        Assert.False(slots[1].Icon.enabled || slots[1].removeButton.interactable);
    }

    [Fact]
    public void AFullInventoryLeavesThePickupUntilASlotIsFree()
    {
        Program.Boot(2);
        // With one slot, Ak12 cannot be taken and its pickup stays.
        Inventory.instance.space = 1;
        Type("hold S 1.5");
        Assert.Equal(new[] { "AUG" }, Inventory.instance.items.Select(i => i.name));
        Assert.NotNull(GameObject.Find("Ak12"));
        // Freeing the slot and walking away and back touches Ak12 again.
        Type("click InventorySlot.RemoveI", "hold W 1", "hold S 1");
        Assert.Equal(new[] { "Ak12" }, Inventory.instance.items.Select(i => i.name));
        Assert.Null(GameObject.Find("Ak12"));
    }

    [Fact]
    public void AHiddenItemIsNotListedButThePickupGoes()
    {
        Program.Boot(2);
        // A hidden item is left out of the list, yet its pickup is still removed.
        Find<ItemPickup>("AUG").item.showInventory = false;
        Type("hold S 1.5");
        Assert.Equal(new[] { "Ak12" }, Inventory.instance.items.Select(i => i.name));
        Assert.Null(GameObject.Find("AUG"));
    }

    [Fact]
    public void TestSceneMovers()
    {
        // Scene 3 holds the movers; 0.1 s of W and then 0.1 s of D together move Move by 0.5 on x.
        Program.Boot(3);
        Vector3 mover = GameObject.Find("Move").transform.position;
        Type("hold W 0.1", "hold D 0.1");
        Assert.Equal(mover + new Vector3(0.5f, 0, 0), GameObject.Find("Move").transform.position);
        Assert.Equal(new Vector3(2, 0, 5), GameObject.Find("PlayerControllerTest").transform.position);
    }
}
