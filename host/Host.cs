/*
 * Runs the game from text commands. Build makes the whole scene in code: a chunk prefab, the
 * world, the terrain settings, the canvas with its buttons and panels, the player with its camera,
 * and a walker. Run then passes each input line to Command until input ends or a quit line comes,
 * and at the end lets components handle the application quitting. Build must run before any
 * Command, because Command and Show read the static fields Build fills. Most commands queue input
 * or press a button and then advance one frame; look, mouse and show change or report state
 * without a frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start. It does Unity's part: builds the scene in code, runs the frames, and reads the
/// player's input as commands, one a line.
/// </summary>
public static class Host
{
    /// <summary>
    /// Objects made directly under the canvas, in creation order. Child fills this list so that
    /// Show can print the ones that are active.
    /// </summary>
    static List<GameObject> canvasChildren;
    /// <summary>
    /// The label of each inventory slot, slot 1 first.
    /// </summary>
    static List<Text> texts;
    /// <summary>
    /// Build keeps these for Show, which reads the player and walker positions, the canvas state
    /// and the mine panel's scale.
    /// </summary>
    static GameObject canvas, player, walker, minePanel;

    public static void Main(string[] args)
    {
        // The program takes exactly one argument, the data directory; anything else prints the
        // usage and exits with status 2.
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project host -- DATA_DIR < commands");
            Environment.Exit(2);
        }
        Run(args[0], Console.In, Console.Out);
    }

    /// <summary>Builds the scene, runs each command, and quits at the end of input.</summary>
    public static void Run(string dataDir, TextReader input, TextWriter output)
    {
        Build(dataDir);
        string line;
        // The line is trimmed only to test for quit; Command trims it again. End of input also
        // stops the loop.
        while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            Command(line, output);
        // OnApplicationQuit runs on every component of an active object, whether input ended or
        // quit was read.
        Engine.Quit();
    }

    public static void Build(string dataDir)
    {
        Directory.CreateDirectory(dataDir);
        // The path is stored as an absolute path, so map files go under this folder even when the
        // argument is relative.
        Application.persistentDataPath = Path.GetFullPath(dataDir);
        // Engine, World and PlayerGUI keep static state, so each Build clears it. Build can then
        // run again in the same process without objects or chunks from the previous scene.
        Engine.Reset();
        World.chunks.Clear();
        World.chunkFab = null;
        PlayerGUI.currentGuiState = PlayerGUI.GuiState.None;
        // The centre of the 800 by 600 screen is (400, 300), so a ray through it runs straight
        // along the camera's forward.
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        canvasChildren = new List<GameObject>();
        texts = new List<Text>();

        // the chunk prefab stays inactive, out of the scene
        GameObject chunkFab = new GameObject("Chunk");
        // Wake and Frame skip inactive objects, so the prefab's Chunk never gets Awake, Start or
        // Update, and Find ignores it. Instantiate still copies its components.
        chunkFab.SetActive(false);
        chunkFab.AddComponent<MeshFilter>();
        chunkFab.AddComponent<MeshRenderer>();
        chunkFab.AddComponent<MeshCollider>();
        chunkFab.AddComponent<Chunk>();

        GameObject world = new GameObject("World");
        // World is added while inactive and turned on only after theChunkFab is set. AddComponent
        // wakes an active object at once, so World's Awake would otherwise run with the field
        // unset.
        world.SetActive(false);
        world.AddComponent<World>().theChunkFab = chunkFab;
        world.SetActive(true);

        // GenerateNoise is woken before these fields are set, but Start runs only at the first
        // Frame, after all the settings below are in place.
        GenerateNoise noise = new GameObject("Terrain").AddComponent<GenerateNoise>();
        noise.chunksX = 8;
        noise.chunksZ = 8;
        noise.noiseFields = new List<NoiseField>
        {
            new NoiseField { blockIndex = 6, noiseScaleX = 0.04f, noiseScaleY = 0.04f, maxHeight = 10 },
            new NoiseField { blockIndex = 8, noiseScaleX = 0.03f, noiseScaleY = 0.03f, maxHeight = 12, noiseOffsetX = 100, noiseOffsetY = 100 }
        };

        canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        GameObject inv1 = Child(canvas, "Inventory1");
        GameObject inv2 = Child(canvas, "Inventory2");
        Button change = Child(canvas, "Change").AddComponent<Button>();
        change.gameObject.AddComponent<Image>();
        Button craft = Child(canvas, "Craft").AddComponent<Button>();
        GameObject craftPanel = Child(canvas, "CraftPanel");
        Button jump = Child(canvas, "Jump").AddComponent<Button>();
        Button reset = Child(canvas, "Reset").AddComponent<Button>();
        Button menu = Child(canvas, "Menu").AddComponent<Button>();
        minePanel = Child(canvas, "MinePanel");
        GameObject savePanel = Child(canvas, "SavePanel");
        Button save = Child(savePanel, "SaveButton").AddComponent<Button>();
        GameObject loadPanel = Child(canvas, "LoadPanel");
        Button load = Child(loadPanel, "LoadButton").AddComponent<Button>();

        GameObject particles = new GameObject("Particles");
        particles.SetActive(false);
        ParticleSystem particleSystem = particles.AddComponent<ParticleSystem>();
        particles.AddComponent<ParticleSystemRenderer>();

        // Components start in the order they were added, so at the first Frame the World and
        // terrain components start before the player's, and the walker's start last.
        player = new GameObject("Player");
        player.tag = "Player";
        player.transform.position = new Vector3(50, 100, 50);
        player.AddComponent<CharacterController>();
        player.AddComponent<InventoryManager>();
        GameUI gameUI = player.AddComponent<GameUI>();
        gameUI.inv1 = inv1;
        gameUI.inv2 = inv2;
        gameUI.craftpanel = craftPanel;
        gameUI.change = change;
        gameUI.right = new Sprite { name = "right" };
        gameUI.left = new Sprite { name = "left" };
        PlayerScript playerScript = player.AddComponent<PlayerScript>();
        playerScript.buildDistance = 8;
        playerScript.currentBlock = Block.sand;
        playerScript.chunkFab = chunkFab;
        playerScript.minepanel = minePanel.transform;
        playerScript.particlesys = particleSystem;
        Jump playerJump = player.AddComponent<Jump>();
        PlayerGUI playerGUI = player.AddComponent<PlayerGUI>();
        playerGUI.savePanel = savePanel;
        playerGUI.loadPanel = loadPanel;
        // The camera is placed 1.1 above the player. A child's position is its parent's plus an
        // offset, so the camera moves with the player. Camera.main finds it by the MainCamera tag.
        GameObject camera = Child(player, "Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = player.transform.position + new Vector3(0, 1.1f, 0);
        camera.AddComponent<Camera>();

        for (int i = 1; i <= 8; i++)
        {
            // Each pass gets its own copy, because the lambda would otherwise capture the shared
            // loop variable and every slot would select 9.
            int slot = i;
            // Slots 1 to 4 go under Inventory1 and slots 5 to 8 under Inventory2.
            Button button = Child(i <= 4 ? inv1 : inv2, "Slot" + i).AddComponent<Button>();
            button.onClick.AddListener(() => playerScript.selectBlock(slot));
            Text text = Child(button.gameObject, "Text" + i).AddComponent<Text>();
            texts.Add(text);
        }
        for (int i = 2; i <= 8; i++)
        {
            int block = i;
            // Seven craft buttons, Craft2 to Craft8, each pass its own number to Craft.
            Child(craftPanel, "Craft" + i).AddComponent<Button>().onClick.AddListener(() => gameUI.Craft(block));
        }
        change.onClick.AddListener(gameUI.Change);
        craft.onClick.AddListener(gameUI.OpenCloseCrafting);
        jump.onClick.AddListener(playerJump.jump);
        reset.onClick.AddListener(playerScript.ResetPos);
        menu.onClick.AddListener(playerScript.openGUI);
        save.onClick.AddListener(gameUI.Save);
        load.onClick.AddListener(playerGUI.Load);
        // The panels are hidden after their buttons are made. Until PlayerGUI's Update turns on
        // the panel for the matching state, click cannot find SaveButton or LoadButton.
        craftPanel.SetActive(false);
        savePanel.SetActive(false);
        loadPanel.SetActive(false);

        walker = new GameObject("Walker");
        walker.transform.position = new Vector3(40, 60, 40);
        walker.AddComponent<CharacterController>();
        walker.AddComponent<Jump>();
        walker.AddComponent<PathFinder>();
        // The target is the player's transform itself, so the walker always heads for the player's
        // current position.
        walker.AddComponent<PathFindingSample>().endPos = player.transform;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // SetParent keeps the world position, which is the origin for a new object.
        child.transform.SetParent(parent.transform);
        if (parent == canvas)
            canvasChildren.Add(child);
        return child;
    }

    /// <summary>One command; each runs one frame after it, but look, mouse and show.</summary>
    public static void Command(string line, TextWriter output)
    {
        // Empty words are dropped, so extra spaces are ignored and a blank line does nothing.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return;
        // A missing argument, or one that does not parse, throws out of Command, and Run does not
        // catch it.
        switch (w[0])
        {
            case "wait":
                // wait N runs exactly N frames and no extra one; a value of zero or less runs
                // none.
                for (int i = int.Parse(w[1]); i > 0; i--)
                    Engine.Frame();
                return;
            case "key":
                // Only the next Frame sees key and mouse events; Frame clears them at its end.
                // Enum.Parse is case-sensitive and accepts only the names KeyCode declares.
                Input.keysDown.Add(Enum.Parse<KeyCode>(w[1]));
                break;
            case "press":
                Input.buttonsDown.Add(int.Parse(w[1]));
                break;
            case "release":
                Input.buttonsUp.Add(int.Parse(w[1]));
                break;
            case "look":
                // This changes only the camera's direction; a zero vector normalizes to zero.
                Camera.main.transform.forward = new Vector3(F(w[1]), F(w[2]), F(w[3])).normalized;
                return;
            case "mouse":
                Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0);
                return;
            case "click":
                // Find returns only an object that is active in its hierarchy, so a button on a
                // hidden panel gives "no button".
                GameObject o = GameObject.Find(w[1]);
                if (o == null || o.GetComponent<Button>() == null)
                {
                    output.WriteLine("no button " + w[1]);
                    return;
                }
                o.GetComponent<Button>().onClick.Invoke();
                break;
            case "show":
                Show(output);
                return;
            default:
                output.WriteLine("unknown command " + w[0]);
                return;
        }
        // In this single frame the queued input is read and the click's effects reach Update.
        Engine.Frame();
    }

    static float F(string s)
    {
        // Invariant culture, so "0.5" parses with a decimal point in any locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static string V(Vector3 v)
    {
        // At most two decimals, with trailing zeros dropped: (50, 100.5, 3.456) prints as "50
        // 100.5 3.46".
        return string.Format(CultureInfo.InvariantCulture, "{0:0.##} {1:0.##} {2:0.##}", v.x, v.y, v.z);
    }

    static void Show(TextWriter output)
    {
        output.WriteLine("player " + V(player.transform.position));
        output.WriteLine("walker " + V(walker.transform.position));
        int rendered = 0, triangles = 0;
        foreach (Chunk c in World.chunks)
        {
            // A chunk counts only while its MeshRenderer is enabled. Triangles are the index count
            // divided by three, so 36 indices give 12.
            if (!c.GetComponent<MeshRenderer>().enabled)
                continue;
            rendered++;
            triangles += c.GetComponent<MeshFilter>().mesh.triangles.Length / 3;
        }
        output.WriteLine("rendered " + rendered + " of " + World.chunks.Count + " chunks, " + triangles + " triangles");
        RaycastHit hit;
        // The ray runs from the camera through the mouse position, with no distance limit, and
        // stops at the nearest hit on an active mesh collider.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
            output.WriteLine("crosshair " + V(hit.point));
        else
            output.WriteLine("crosshair nothing");
        output.WriteLine("mine " + minePanel.transform.localScale.y.ToString("0.##", CultureInfo.InvariantCulture));
        output.WriteLine("canvas " + (canvas.GetComponent<Canvas>().enabled ? "on" : "off"));
        // Only direct children of the canvas are listed, by their own active flag, in creation
        // order.
        foreach (GameObject child in canvasChildren)
            if (child.activeSelf)
                output.WriteLine(child.name);
        // A label whose Inventory panel is inactive is left out.
        foreach (Text t in texts)
            if (t.gameObject.activeInHierarchy)
                output.WriteLine(t.gameObject.name + " " + t.text);
    }
}
