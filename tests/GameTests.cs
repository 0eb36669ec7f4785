/*
 * Drives the game end to end through Host.Build and Host.Command, then checks the world, the files
 * written to the data folder and the text that the "show" and "wait" commands print. Each test
 * builds a scene on its own temporary folder, can seed inv.txt or pos.txt before Build, and then
 * plays commands. Play fails a test if anything written to the error console so far contains
 * "Exception". Parallel runs are switched off because the tests share static state: World.chunks,
 * PlayerScript.player, Camera.main and the redirected error console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the scene as the host does, on a data folder of its own, and plays it with the
/// host's commands. The terrain is the same every time: the player lands on (50, 5, 50), on a
/// plateau whose top blocks are at y 4.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets a fresh, empty folder.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "voxel-test-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// This collects everything written to the error console during the test; Play checks it after
    /// each batch of commands.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// This is a top block of the plateau, two cells along z from the landing spot, at (50, 4, 52).
    /// The other field is its neighbour one cell along x.
    /// </summary>
    static readonly Vector3 ahead = new Vector3(50, 4, 52);
    static readonly Vector3 aside = new Vector3(51, 4, 52);

    public GameTests()
    {
        Directory.CreateDirectory(dir);
        // This replaces the error writer for the whole process, not just for this test.
        Console.SetError(log);
    }

    public void Dispose()
    {
        // The recursive delete also removes Maps, inv.txt and pos.txt left by the game.
        Directory.Delete(dir, true);
    }

    /// <summary>Runs the commands; the console must show no exception.</summary>
    string Play(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string c in commands)
            Host.Command(c, output);
        // The log is checked as a whole, so an exception from any earlier batch in the same test
        // also fails this one.
        Assert.DoesNotContain("Exception", log.ToString());
        return output.ToString();
    }

    string NewScene(int frames)
    {
        Host.Build(dir);
        return Play("wait " + frames);
    }

    /// <summary>Aims the camera at the middle of a block's top face.</summary>
    static string LookAt(Vector3 block)
    {
        // For ahead, the target is (50.5, 5, 52.5), the middle of the block's top face. The
        // direction is taken from the camera and is not normalized.
        Vector3 d = block + new Vector3(0.5f, 1, 0.5f) - Camera.main.transform.position;
        // Invariant formatting keeps the decimal point as "." whatever the culture, so Host can
        // parse the numbers.
        return FormattableString.Invariant($"look {d.x} {d.y} {d.z}");
    }

    string File(string name)
    {
        return System.IO.File.ReadAllText(Path.Combine(dir, name));
    }

    static Mesh MeshAt(Vector3 pos)
    {
        // Returns the mesh of whichever chunk holds pos.
        return World.GetChunk(pos).GetComponent<MeshFilter>().mesh;
    }

    [Fact]
    public void NewWorldIsRaisedFromTheNoiseAndKeyGRaisesItAgain()
    {
        NewScene(70);
        // Seventy frames are enough for all 64 chunks to exist and carry triangles.
        Assert.Equal(64, World.chunks.Count);
        Assert.All(World.chunks, c => Assert.NotEmpty(c.GetComponent<MeshFilter>().mesh.triangles));
        List<NoiseField> fields = GameObject.Find("Terrain").GetComponent<GenerateNoise>().noiseFields;
        // Samples the anti-diagonal z = 127 - x at x = 0, 9, …, 126.
        for (int x = 0; x < 128; x += 9)
        {
            float noise = Mathf.Max(fields[0].GetValue(x, 127 - x), fields[1].GetValue(x, 127 - x));
            // For example, a noise of 0.3 gives 4.8, which rounds to 5. The block at y 4 must then
            // be solid and the one at y 5 must be air.
            int height = Mathf.RoundToInt(16 * noise);
            Assert.NotSame(Block.air, World.GetBlock(new Vector3(x, height - 1, 127 - x)));
            Assert.Same(Block.air, World.GetBlock(new Vector3(x, height, 127 - x)));
        }

        World.SetBlock(ahead, Block.air);
        Play("key G", "wait 70");
        Assert.NotSame(Block.air, World.GetBlock(ahead));
    }

    [Fact]
    public void ChunksBeyondEightyUnitsStopRendering()
    {
        string shown = NewScene(200);
        Vector3 player = PlayerScript.player.transform.position;
        // Each chunk's renderer is on exactly when its origin lies within 80 units of the player.
        Assert.All(World.chunks, c => Assert.Equal(Vector3.Distance(c.transform.position, player) <= 80, c.GetComponent<MeshRenderer>().enabled));
        Assert.Contains("rendered 63 of 64 chunks", shown + Play("show"));
    }

    [Fact]
    public void HoldingButtonZeroForASecondBreaksTheBlockIntoTheInventory()
    {
        NewScene(200);
        Block block = World.GetBlock(ahead);
        int slot = PlayerScript.player.GetComponent<InventoryManager>().BlockInt(block.name);

        // let go early, or look away, and the block stays
        Play(LookAt(ahead), "press 0", "wait 20", "release 0");
        // After 25 held frames the progress reads 0.48, still short of breaking the block.
        Assert.Contains("mine 0.48", Play("press 0", "wait 25", "show"));
        // Progress belongs to the aimed block. Turning to aside while the button is held, even for
        // 40 more frames, breaks neither block.
        Play(LookAt(aside), "wait 40", "release 0");
        Assert.Same(block, World.GetBlock(ahead));
        Assert.Same(block, World.GetBlock(aside));

        string shown = Play(LookAt(ahead), "press 0", "wait 55", "release 0", "show");
        Assert.Same(Block.air, World.GetBlock(ahead));
        // Fields in inv.txt are indexed like slots, so the broken block adds one to its own slot's
        // field.
        Assert.Equal("1", File("inv.txt").Split(',')[slot]);
        // Carriage returns are dropped so that "mine 0" is matched at a line end on any platform.
        Assert.Contains("mine 0\n", shown.Replace("\r", ""));
        // A label is checked only for slots up to 4, the ones that have one on the first page.
        if (slot <= 4)
            Assert.Contains("Text" + slot + " 1", shown);
    }

    [Fact]
    public void AClickPlacesTheSelectedBlockAndAMiddleClickPicksOne()
    {
        System.IO.File.WriteAllText(Path.Combine(dir, "inv.txt"), "1,0,2,0,0,0,0,0,0");
        NewScene(200);
        // Slot2 holds two cobble. A click on ahead puts one on top of it, and the count goes from
        // 2 to 1.
        Play("click Slot2", LookAt(ahead), "press 0", "release 0");
        Assert.Same(Block.cobble, World.GetBlock(ahead + Vector3.up));
        Assert.Equal("1,0,1,0,0,0,0,0,0", File("inv.txt"));

        // none held: nothing is placed
        Play("click Slot1", LookAt(aside), "press 0", "release 0");
        Assert.Same(Block.air, World.GetBlock(aside + Vector3.up));

        // A middle click on the placed cobble picks cobble and turns the canvas off. A second
        // middle click turns it back on.
        Assert.Contains("canvas off", Play(LookAt(ahead + Vector3.up), "press 2", "release 2", "show"));
        Assert.Same(Block.cobble, PlayerScript.player.currentBlock);
        Assert.Contains("canvas on", Play("press 2", "release 2", "show"));
    }

    [Fact]
    public void FillModeClearsTheBoxBetweenPressAndRelease()
    {
        NewScene(200);
        Vector3 far = new Vector3(52, 4, 51);
        // The crosshair sits at the centre of far's top face.
        Assert.Contains("crosshair 52.5 5 51.5", Play(LookAt(far), "show"));
        // Key M turns on fill mode. Press on (50, 4, 52) and release on (52, 4, 51) clear the box
        // x 50..52, z 51..52 at y 4: six blocks.
        Play("key M", LookAt(ahead), "press 0", LookAt(far), "release 0", "wait 5");
        for (int x = 50; x <= 52; x++)
            for (int z = 51; z <= 52; z++)
                Assert.Same(Block.air, World.GetBlock(new Vector3(x, 4, z)));
        Assert.NotSame(Block.air, World.GetBlock(new Vector3(50, 3, 52)));
        Assert.NotSame(Block.air, World.GetBlock(new Vector3(53, 4, 52)));
        // With the blocks gone, the same aim no longer lands on that face.
        Assert.DoesNotContain("crosshair 52.5 5 51.5", Play("show"));
    }

    [Fact]
    public void InventoryIsSavedWithTwoPagesAndAPickaxeLevel()
    {
        NewScene(2);
        Assert.Equal("1,0,0,0,0,0,0,0,0", File("inv.txt"));
        // These are the files a new game writes: one pickaxe level and eight zero counts, and the
        // start position.
        Assert.Equal("50,100,50", File("pos.txt"));
        InventoryManager im = PlayerScript.player.GetComponent<InventoryManager>();
        Assert.Equal(1, im.GetPickaxe());
        im.UpgradePickaxe(3);
        // Upgrading does not write the file. The new level 3 reaches field 0 only when AddBlock
        // next saves.
        Assert.Equal("1,0,0,0,0,0,0,0,0", File("inv.txt"));
        im.AddBlock(7, 2);
        Assert.Equal("3,0,0,0,0,0,0,2,0", File("inv.txt"));

        string page2 = Play("click Change", "show");
        Assert.Contains("Inventory2", page2);
        Assert.Contains("Text7 2", page2);
        // The second page shows slot 7 and hides slot 1. Changing page again restores slot 1.
        Assert.DoesNotContain("Text1", page2);
        Assert.Contains("Text1 0", Play("click Change", "show"));
    }

    [Fact]
    public void CraftingTurnsThreeSandIntoOneBlock()
    {
        System.IO.File.WriteAllText(Path.Combine(dir, "inv.txt"), "1,4,0,0,0,0,0,0,0");
        NewScene(2);
        // Craft buttons can't be clicked until the Craft panel is open.
        Assert.Contains("no button Craft3", Play("click Craft3"));
        Assert.Contains("CraftPanel", Play("click Craft", "show"));
        Play("click Craft3");
        // Craft3 takes three of the four sand in field 1 and adds one to field 3.
        Assert.Equal("1,1,0,1,0,0,0,0,0", File("inv.txt"));
        Play("click Craft5");
        // With one sand left, Craft5 changes nothing.
        Assert.Equal("1,1,0,1,0,0,0,0,0", File("inv.txt"));
        Assert.DoesNotContain("CraftPanel", Play("click Craft", "show"));
    }

    [Fact]
    public void JumpLiftsThePlayerResetPutsItBackAndTheMenuStopsBreaking()
    {
        NewScene(200);
        Vector3 ground = PlayerScript.player.transform.position;
        Play("click Jump", "wait 10");
        Assert.True(PlayerScript.player.transform.position.y > ground.y + 1);
        Play("wait 100");
        // After the jump, 100 more frames bring the player back to exactly the same position.
        Assert.Equal(ground, PlayerScript.player.transform.position);

        Play("click Menu", LookAt(ahead), "press 0", "wait 60", "release 0");
        // While the menu is open, even 60 held frames break nothing.
        Assert.NotSame(Block.air, World.GetBlock(ahead));

        Play("click Reset");
        // Reset moves the player back up, to above y 90.
        Assert.True(PlayerScript.player.transform.position.y > 90);
    }

    [Fact]
    public void WorldCallsSetAndFillBlocksAndMakeChunksWhereNoneAre()
    {
        NewScene(5);
        MonoBehaviour script = PlayerScript.player;
        World.SetBlock(new Vector3(20, 14, 20), Block.glass);
        Assert.Same(Block.glass, World.GetBlock(new Vector3(20, 14, 20)));

        // a negative position floors into the chunk at -16
        Assert.Null(World.GetBlock(new Vector3(-1, 5, 5)));
        script.StartCoroutine(World.SetBlockWithNewChunk(new Vector3(-1, 5, 5), Block.wood));
        Play("wait 2");
        // x = -1 floors to the chunk whose origin is x = -16.
        Assert.Equal(new Vector3(-16, 0, 0), World.GetChunk(new Vector3(-1, 5, 5)).transform.position);
        Assert.Same(Block.wood, World.GetBlock(new Vector3(-1, 5, 5)));

        // Positions and blocks are paired by index. y 20 lies in a higher chunk than y 14.
        script.StartCoroutine(World.SetBlocks(new[] { new Vector3(1, 14, 1), new Vector3(1, 20, 1) }, new[] { Block.brick, Block.stone }, script));
        Play("wait 5");
        Assert.Same(Block.brick, World.GetBlock(new Vector3(1, 14, 1)));
        Assert.Same(Block.stone, World.GetBlock(new Vector3(1, 20, 1)));
        Assert.NotEmpty(MeshAt(new Vector3(1, 20, 1)).triangles);

        // corners that share y fill that one layer
        script.StartCoroutine(World.Fill(new Vector3(4, 14, 3), new Vector3(2, 14, 2), Block.brick, script));
        Play("wait 3");
        for (int x = 2; x <= 4; x++)
            for (int z = 2; z <= 3; z++)
                Assert.Same(Block.brick, World.GetBlock(new Vector3(x, 14, z)));
        Assert.Same(Block.air, World.GetBlock(new Vector3(2, 15, 2)));
        Assert.Same(Block.air, World.GetBlock(new Vector3(5, 14, 2)));
    }

    [Fact]
    public void FacesAreDrawnAfterTheRulesOfRenderBlockWithTheirAtlasCell()
    {
        NewScene(5);
        Vector3 origin = new Vector3(0, 32, 0);
        PlayerScript.player.StartCoroutine(World.SetBlockWithNewChunk(origin + new Vector3(5, 5, 5), Block.stone));
        Play("wait 2");
        // A lone stone draws all 6 faces, which is 12 triangles.
        Assert.Equal(12, MeshAt(origin).triangles.Length / 3);
        Assert.Contains(new Vector2(0.875f, 0.875f), MeshAt(origin).uv);

        // stone's face toward glass is drawn, glass's toward stone is not
        World.SetBlock(origin + new Vector3(6, 5, 5), Block.glass);
        // Stone keeps 6 faces and glass draws 5, giving 11 faces or 22 triangles.
        Assert.Equal(22, MeshAt(origin).triangles.Length / 3);
        // glass beside glass: neither face between them
        World.SetBlock(origin + new Vector3(7, 5, 5), Block.glass);
        // Stone 6, first glass 4, second glass 5: 15 faces, or 30 triangles.
        Assert.Equal(30, MeshAt(origin).triangles.Length / 3);
        // a face on the chunk's border is drawn whatever is beyond it
        World.SetBlock(origin + new Vector3(15, 5, 5), Block.brick);
        // The brick at x 15 adds all 6 of its faces, including the +x face on the border: 42
        // triangles.
        Assert.Equal(42, MeshAt(origin).triangles.Length / 3);
        Assert.Contains(new Vector2(0, 0.875f), MeshAt(origin).uv);
        Assert.Contains(new Vector2(0.125f, 1), MeshAt(origin).uv);
    }

    [Fact]
    public void TheMapAndPositionAreSavedEveryThirtySecondsAndOnQuit()
    {
        // No map exists after 1490 frames. Fifteen frames later all 64 chunk files are there.
        NewScene(1490);
        Assert.False(Directory.Exists(Path.Combine(dir, "Maps")));
        Play("wait 15");
        Assert.Equal(64, Directory.GetFiles(Path.Combine(dir, "Maps/TheMap")).Length);
        Assert.Equal("50,6,50", File("pos.txt"));

        World.SetBlock(ahead, Block.air);
        Engine.Quit();
        // the cell (2, 4, 4) of the chunk at (48, 0, 48), x then y then z
        Assert.Equal(0, System.IO.File.ReadAllBytes(Path.Combine(dir, "Maps/TheMap/48_0_48"))[(2 * 16 + 4) * 16 + 4]);
    }

    [Fact]
    public void ASavedMapLoadsAtStartAndTheSavedPositionIsApplied()
    {
        System.IO.File.WriteAllText(Path.Combine(dir, "inv.txt"), "1,0,2,0,0,0,0,0,0");
        NewScene(200);
        // Breaks ahead and places cobble on aside, then quits so that both changes are saved.
        Play("click Slot2", LookAt(ahead), "press 0", "wait 55", "release 0", LookAt(aside), "press 0", "release 0");
        Engine.Quit();
        Assert.Same(Block.air, World.GetBlock(ahead));
        Assert.Same(Block.cobble, World.GetBlock(aside + Vector3.up));
        System.IO.File.WriteAllText(Path.Combine(dir, "pos.txt"), "60,30,45");

        // a middle click before any chunk is loaded keeps the selected block
        Host.Build(dir);
        Play("press 2", "release 2", "wait 68");
        // After the rebuild the selection is sand. The middle click, made before any chunk loads,
        // leaves it as it is.
        Assert.Same(Block.sand, PlayerScript.player.currentBlock);
        Assert.Equal(64, World.chunks.Count);
        Assert.Same(Block.air, World.GetBlock(ahead));
        Assert.Same(Block.cobble, World.GetBlock(aside + Vector3.up));
        Vector3 player = PlayerScript.player.transform.position;
        // x and z come from pos.txt. y only has to be above 20.
        Assert.Equal(new Vector2(60, 45), new Vector2(player.x, player.z));
        Assert.True(player.y > 20);

        // key G raises the loaded map's terrain again
        Play("key G", "wait 70");
        Assert.NotSame(Block.air, World.GetBlock(ahead));
    }

    [Fact]
    public void KeysIAndOShowTheSaveAndLoadPanelsAndLoadPutsTheMapBack()
    {
        NewScene(200);
        Assert.Contains("no button SaveButton", Play("click SaveButton"));
        Assert.Contains("SavePanel", Play("key I", "show"));
        Play("click SaveButton");
        Assert.Equal(64, Directory.GetFiles(Path.Combine(dir, "Maps/TheMap")).Length);
        Assert.DoesNotContain("SavePanel", Play("key I", "show"));

        Block block = World.GetBlock(ahead);
        Play(LookAt(ahead), "press 0", "wait 55", "release 0");
        Assert.Same(Block.air, World.GetBlock(ahead));
        Assert.Contains("LoadPanel", Play("key O", "show"));
        Assert.DoesNotContain("LoadPanel", Play("key O", "show"));
        Assert.Contains("LoadPanel", Play("key O", "show"));
        // LoadButton closes the panel and, within 70 frames, restores the saved block in place of
        // the broken one.
        Assert.DoesNotContain("LoadPanel", Play("click LoadButton", "wait 70", "show"));
        Assert.Same(block, World.GetBlock(ahead));
    }

    [Fact]
    public void KeyGWalksTheWalkerAlongAPathToThePlayersFeet()
    {
        NewScene(200);
        Vector3 end = World.GetBlockPos(PlayerScript.player.transform.position);
        PathFinder pathFinder = GameObject.Find("Walker").GetComponent<PathFinder>();
        Play("key G");
        // The path is ready as soon as key G is handled, with no frames in between.
        Assert.True(pathFinder.pathReady);
        List<Vector3> path = pathFinder.GetPath();
        Assert.Equal(end, path[path.Count - 1]);
        Vector3 last = World.GetBlockPos(GameObject.Find("Walker").transform.position);
        foreach (Vector3 cell in path)
        {
            // Each step moves exactly one cell in x or z, never diagonally. y may change.
            Assert.Equal(1, Math.Abs(cell.x - last.x) + Math.Abs(cell.z - last.z));
            Assert.NotNull(World.GetSimplePathNode(cell, end, 10));
            last = cell;
        }
        // At least one cell is at a different height from the end cell.
        Assert.Contains(path, cell => cell.y != end.y);

        Play("wait 600");
        Assert.Equal(end, World.GetBlockPos(GameObject.Find("Walker").transform.position));
    }

    [Fact]
    public void AWalledOffEndGivesNoPath()
    {
        NewScene(200);
        Vector3 walker = GameObject.Find("Walker").transform.position;
        // Rings the player's column at (50, 50) with stone two blocks high, at y 5 and 6, on all
        // eight neighbouring columns.
        for (int x = 49; x <= 51; x++)
            for (int z = 49; z <= 51; z++)
                if (x != 50 || z != 50)
                {
                    World.SetBlock(new Vector3(x, 5, z), Block.stone);
                    World.SetBlock(new Vector3(x, 6, z), Block.stone);
                }
        Play("key G", "wait 20");
        Assert.False(GameObject.Find("Walker").GetComponent<PathFinder>().pathReady);
        // With no path found, the walker stays where it was.
        Assert.Equal(walker, GameObject.Find("Walker").transform.position);
    }
}
