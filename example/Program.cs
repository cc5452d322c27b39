// The start: does the Unity engine's part for the game's scripts and no more. It makes the persistent
// NetworkManager, builds the four scenes in code (what the scene files would hold, with the
// [SerializeField] fields wired as the engine would), runs the frame loop, and turns each line of
// standard input into keys, clicks, UI values or a debug console command, then runs a frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cinemachine;
using IngameDebugConsole;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>The fixed deltaTime: 50 frames a second.</summary>
    public const float Step = 0.02f;

    public static void Main(string[] args)
    {
        Boot(args.Length > 0 ? int.Parse(args[0]) : 0);
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null;) Type(line);
    }

    /// <summary>Makes the NetworkManager, registers the scenes, loads one and runs 0.1 s of frames.</summary>
    public static void Boot(int scene)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        GameObject manager = new GameObject("NetworkManager");
        manager.AddComponent<NetworkManager>();
        manager.AddComponent<UnityTransport>();
        Object.DontDestroyOnLoad(manager);
        SceneManager.Register(0, "Startup", () => Add<LoadMainMenu>(Make("LoadMainMenu")));
        SceneManager.Register(1, "MainMenu", MainMenu);
        SceneManager.Register(2, "Map", Map);
        SceneManager.Register(3, "Test", () =>
        {
            Add<Move>(Make("Move"));
            Add<PlayerControllerTest>(Make("PlayerControllerTest", pos: new Vector3(0, 0, 3)));
        });
        SceneManager.LoadScene(scene);
        Wait(0.1f);
    }

    public static void Type(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w.FirstOrDefault())
            {
                case "key":
                case "hold":
                    KeyCode key = Enum.Parse<KeyCode>(w[1], true);
                    Input.pressed.Add(key);
                    Input.held.Add(key);
                    Wait(w[0] == "key" ? Step : float.Parse(w[2]));
                    Input.held.Remove(key);
                    return;
                case "wait":
                    Wait(float.Parse(w[1]));
                    return;
                case "click":
                    Click(w[1], w.Skip(2).ToArray());
                    break;
                case "set":
                    Set(w[1], string.Join(" ", w.Skip(2)));
                    break;
                case "show":
                    Engine.Frame(Step);
                    foreach (Transform t in Object.FindObjectsOfType<Transform>())
                        if (t.parent == null && t.gameObject.hideFlags == HideFlags.None) Show(t, "");
                    return;
                case null:
                    break;
                default:
                    DebugLogConsole.ExecuteCommand(line);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("Can't read the line: " + line);
        }
        Engine.Frame(Step);
    }

    static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Step)); i++) Engine.Frame(Step);
    }

    /// <summary>Calls a public method on the first active component of that type, as a UI event does.</summary>
    static void Click(string target, string[] args)
    {
        string[] parts = target.Split('.');
        MonoBehaviour c = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == parts[0]);
        MethodInfo m = c?.GetType().GetMethod(parts[1]);
        if (m == null)
        {
            Console.WriteLine("Nothing to click: " + target);
            return;
        }
        object[] values = m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType)).ToArray();
        try { m.Invoke(c, values); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    /// <summary>Puts a value into the input field, dropdown or toggle on the object of that name.</summary>
    static void Set(string name, string value)
    {
        GameObject g = GameObject.Find(name);
        if (g?.GetComponent<TMP_InputField>() is TMP_InputField field) field.text = value;
        else if (g?.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown) dropdown.value = int.Parse(value);
        else if (g?.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = bool.Parse(value);
        else Console.WriteLine("Nothing to set: " + name);
    }

    /// <summary>Prints an active object with its position and what it shows, then its active children.</summary>
    static void Show(Transform t, string indent)
    {
        IEnumerable<string> state = t.GetComponents<Component>().Select(c => c switch
        {
            TextMeshProUGUI text => $"text \"{text.text}\"",
            TMP_InputField field => $"input \"{field.text}\"",
            TMP_Dropdown d => $"dropdown {d.value} [{string.Join(", ", d.options.Select(o => o.text))}]",
            Image i => !i.enabled ? "image hidden" : i.sprite != null ? "icon " + i.sprite.name : $"fill {i.fillAmount:F2} {i.color}",
            Button b => "button " + (b.interactable ? "on" : "off"),
            Toggle toggle => "toggle " + toggle.isOn,
            Animator a => "Speed " + a.GetFloat("Speed"),
            CinemachineVirtualCamera v => $"follows {v.Follow?.gameObject.name}, looks at {v.LookAt?.gameObject.name}",
            Inventory inventory => "items [" + string.Join(", ", inventory.items.Select(item => item.name)) + "]",
            NetworkManager m => m.IsHost ? "host" : m.IsClient ? "client" : "offline",
            UnityTransport u => u.RelayData == null ? null : $"relay {u.RelayData.ConnectionType} {u.RelayData.AllocationId}",
            NetworkObject n => n.IsSpawned ? "spawned" : null,
            _ => null,
        }).Where(s => s != null);
        string facing = t.localRotation * Vector3.forward != Vector3.forward ? " facing " + t.forward : "";
        Console.WriteLine($"{indent}{t.gameObject.name} {t.position}{facing} {string.Join("; ", state)}".TrimEnd());
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) Show(t.GetChild(i), indent + "  ");
    }

    static GameObject Make(string name, GameObject parent = null, Vector3 pos = default, string tag = "Untagged", bool active = true)
    {
        GameObject g = new GameObject(name) { tag = tag };
        g.transform.SetParent(parent?.transform, false);
        g.transform.localPosition = pos;
        g.SetActive(active);
        return g;
    }

    /// <summary>Adds a component and sets its serialized fields, private ones too.</summary>
    static T Add<T>(GameObject g, params (string name, object value)[] fields) where T : Component
    {
        T c = g.AddComponent<T>();
        foreach (var f in fields) typeof(T).GetField(f.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, f.value);
        return c;
    }

    static void MainMenu()
    {
        Add<StartGame>(Make("StartGame"), ("JoinCode_inputField", Add<TMP_InputField>(Make("JoinCode"))));
        Add<SetProfile>(Make("SetProfile"), ("Name_InputField", Add<TMP_InputField>(Make("Name"))));
        Add<SettingMenu>(Make("SettingMenu"), ("Screen_value", Add<TMP_Dropdown>(Make("Screen"))), ("isFullScreen_toggle", Add<Toggle>(Make("FullScreen"))));
        Add<MusicMenuControl>(Make("MusicMenuControl"), ("audioMixer", new AudioMixer { name = "MainMixer" }));
        GameObject menu = Make("Menu"), lobby = Make("Lobby", active: false), settings = Make("Settings", active: false);
        GameObject table = Make("PlayerTable", lobby);
        Add<PlayerTable>(table, ("entryContrainer", table.transform));
        Add<TextMeshProUGUI>(Make("PlayerName_text", Make("PlayerTemplate", table)));
        Add<LoadWindow>(Make("LoadWindow"), ("Windows", new List<GameObject> { menu, lobby, settings }));
    }

    static void Map()
    {
        Add<NetworkUIManager>(Make("NetworkUIManager"));
        Add<CinemachineVirtualCamera>(Make("Camera", tag: "CamTarget"));

        GameObject Pickup(string name, string tag)
        {
            GameObject g = Make(name, tag: tag);
            Add<NetworkObject>(g);
            Add<Collider>(g);
            return g;
        }
        GameObject ammo = Engine.Prefab(Pickup("AmmoBox", "Item"));
        GameObject heal = Engine.Prefab(Pickup("Medkit", "Item_heal"));
        GameObject armor = Engine.Prefab(Pickup("ArmorVest", "Item_armor"));
        GameObject bullet = Engine.Prefab(Make("Bullet"));
        Add<Rigidbody>(bullet);
        Add<NetworkObject>(bullet);
        GameObject testspawn = Engine.Prefab(Make("testspawn", pos: new Vector3(0, 0, 6)));
        Add<NetworkObject>(testspawn);

        GameObject hud = Make("HUD");
        GameObject player = Make("Player", tag: "Player");
        Add<NetworkObject>(player);
        Add<Collider>(player);
        Add<Animator>(player);
        Add<AudioSource>(player);
        PlayerController controller = Add<PlayerController>(player);
        controller.aug = Make("aug", player, active: false);
        controller.ak12 = Make("ak12", player, active: false);
        Gun gun = Add<Gun>(player, ("bulletSpawnPoin", Make("Muzzle", player, new Vector3(0, 1, 1)).transform), ("bulletPrefab", bullet));
        gun.textAmmo = Add<TextMeshProUGUI>(Make("AmmoText", hud));
        gun.ShootSound = new AudioClip { name = "Shoot" };
        gun.ReloadbulletSound = new AudioClip { name = "Reload" };
        gun.OutofammoSound = new AudioClip { name = "Out of ammo" };
        Add<Keep>(player).testspawn = testspawn.transform;
        Add<FollowPlayerCamera>(player, ("CinemachineTarget", Make("Target", player, new Vector3(0, 2, 0))));
        Add<Inventory>(player);
        Add<PlayerSpawn>(Make("PlayerSpawn"), ("startPos", new Vector3(0, 0, 2)));

        GameObject health = Make("HealthBar", hud), armorBar = Make("ArmorBar", hud);
        HealthBar hb = Add<HealthBar>(health);
        hb.hpFill = Add<Image>(Make("HealthFill", health));
        hb.TexthpFill = Add<TextMeshProUGUI>(Make("HealthText", health));
        hb.colorFill = new Gradient { from = new Color(1, 0, 0), to = new Color(0, 1, 0) };
        ArmorBar ab = Add<ArmorBar>(armorBar);
        ab.armorFill = Add<Image>(Make("ArmorFill", armorBar), ("fillAmount", 0f));
        ab.colorFill = new Gradient { from = new Color(0.5f, 0.5f, 0.5f), to = new Color(0, 0, 1) };
        GameObject slots = Make("InventoryUI", hud);
        Add<InventoryUI>(slots).itemsParent = slots.transform;
        foreach (string name in new[] { "Slot1", "Slot2" })
        {
            GameObject slot = Make(name, slots);
            InventorySlot s = Add<InventorySlot>(slot);
            s.Icon = Add<Image>(Make("Icon", slot));
            s.removeButton = Add<Button>(Make("Remove", slot));
        }

        foreach ((string name, float x) in new[] { ("AUG", 6f), ("Ak12", 9f) })
        {
            ItemPickup pickup = Add<ItemPickup>(Make(name, pos: new Vector3(x, 0, 2)));
            pickup.item = new Item { name = name, icon = new Sprite { name = name + " icon" } };
            pickup.player = player.transform;
            pickup.interactItem = pickup.transform;
        }
        Object.Instantiate(ammo, new Vector3(-3, 0, 2), Quaternion.identity);
        Object.Instantiate(heal, new Vector3(-6, 0, 2), Quaternion.identity);
        Object.Instantiate(armor, new Vector3(-9, 0, 2), Quaternion.identity);

        Enemy enemy = Add<Enemy>(Make("Enemy", pos: new Vector3(0, 0, -6)));
        enemy.itemToSpawn.AddRange(new[] { new Loot(30, 0, 0) { item = ammo }, new Loot(30, 0, 0) { item = heal }, new Loot(20, 0, 0) { item = armor } });
    }
}
