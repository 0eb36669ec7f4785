using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves and loads the map under persistentDataPath/Maps/name: one file a chunk, named by the
/// chunk's position, with one byte a cell holding the Block's index.
/// </summary>
public class WorldSerializer {

    static int cS = Chunk.chunkSize;

    public static void SaveMap(string name)
    {
        string folder = Application.persistentDataPath + "/Maps/" + name;
        Directory.CreateDirectory(folder);

        foreach (Chunk c in World.chunks)
        {
            Vector3 pos = c.transform.position;
            Block[,,] blocks = c.GetBlockArray();
            byte[] bytes = new byte[cS * cS * cS];
            int i = 0;
            for (int x = 0; x < cS; x++)
                for (int y = 0; y < cS; y++)
                    for (int z = 0; z < cS; z++)
                        bytes[i++] = blocks[x, y, z].index;
            File.WriteAllBytes(folder + "/" + (int)pos.x + "_" + (int)pos.y + "_" + (int)pos.z, bytes);
        }
    }

    /// <summary>
    /// One chunk a frame. A saved chunk with no chunk at its position gets a new one, which that
    /// frame's wait lets Start allocate and register.
    /// </summary>
    public static IEnumerator LoadMap(string name)
    {
        foreach (string file in Directory.GetFiles(Application.persistentDataPath + "/Maps/" + name))
        {
            string[] p = Path.GetFileName(file).Split('_');
            Vector3 pos = new Vector3(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]));
            if (World.GetChunk(pos) == null)
                World.CreateChunk(pos);
            yield return null;

            byte[] bytes = File.ReadAllBytes(file);
            Block[,,] blocks = new Block[cS, cS, cS];
            int i = 0;
            for (int x = 0; x < cS; x++)
                for (int y = 0; y < cS; y++)
                    for (int z = 0; z < cS; z++)
                        blocks[x, y, z] = Block.GetBlock(bytes[i++]);
            Chunk c = World.GetChunk(pos);
            c.SetBlockArray(blocks);
            c.UpdateChunk();
        }
    }

}
