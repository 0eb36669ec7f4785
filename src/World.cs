/*
 * Keeps the static registry of loaded chunks and turns world positions into chunk lookups and
 * block reads and writes. Each position is floored to a multiple of Chunk.chunkSize to find the
 * chunk origin, and the offset from that origin is passed to the chunk. The coroutine variants
 * create a missing chunk and wait a frame for it to register. SetBlocks and Fill write many cells
 * without rebuilding, then rebuild each touched chunk once. GetPathNode and GetSimplePathNode test
 * the cells around a position to decide where a walker may stand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class World : MonoBehaviour {

    public static GameObject chunkFab;
    public GameObject theChunkFab;
   

    static int cS = Chunk.chunkSize;

    /// <summary>
    /// Chunks add themselves here in their Start, and lookups search this list one by one by
    /// transform position.
    /// </summary>
    public static List<Chunk> chunks = new List<Chunk>();


    private void Awake()
    {
        // The first World with a prefab assigned sets the shared static, and later ones keep it.
        if (chunkFab == null && theChunkFab != null)
            chunkFab = theChunkFab;
    }

    public static Chunk GetChunk(Vector3 pos)
    {
        float chunkSize = cS;
        // With chunk size 16, the position (-1, 5, 17) floors to the origin (-16, 0, 16).
        Vector3 cPos = new Vector3(Mathf.FloorToInt(pos.x/chunkSize) * chunkSize, Mathf.FloorToInt(pos.y / chunkSize) * chunkSize, Mathf.FloorToInt(pos.z / chunkSize) * chunkSize);

        for (int i = 0; i < chunks.Count; i++)
        {
            if (chunks[i].transform.position == cPos)
                return chunks[i];
        }

        return null;
    }
    public static Vector3 GetChunkPos(Vector3 pos)
    {
        float chunkSize = cS;
        Vector3 cPos = new Vector3(Mathf.FloorToInt(pos.x / chunkSize) * chunkSize, Mathf.FloorToInt(pos.y / chunkSize) * chunkSize, Mathf.FloorToInt(pos.z / chunkSize) * chunkSize);

   

        return cPos ;
    }

    public static Vector3 GetBlockPos(Vector3 position)
    {
        int x = Mathf.FloorToInt(position.x);
        int y = Mathf.FloorToInt(position.y);
        int z = Mathf.FloorToInt(position.z);
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Needs an existing chunk: with none, c is null and the call throws NullReferenceException.
    /// </summary>
    public static void SetBlock(Vector3 position, Block block)
    {
        Chunk c = GetChunk(position);
        c.SetBlock(position - c.transform.position,block);
    }

    /// <summary>
    /// Returns null, not air, when no chunk covers the position.
    /// </summary>
    public static Block GetBlock(Vector3 position)
    {
        Chunk c = GetChunk(position);
        if (c == null)
            return null;
        return c.GetBlock(position - c.transform.position);
    }


    public static void SetBlockNoUpdate(Vector3 position, Block block)
    {
        Chunk c = GetChunk(position);
        c.SetBlockNoUpdate(position - c.transform.position, block);
    }


    /// <summary>
    /// A new chunk registers only once its Start runs. So after creating it, the coroutine yields a
    /// frame before SetBlock looks the chunk up again.
    /// </summary>
    public static IEnumerator SetBlockWithNewChunk(Vector3 position, Block block)
    {
        Chunk c = GetChunk(position);
        if(c != null)
        {
            c.SetBlock(position - c.transform.position, block);
        }
        else
        {
            CreateChunk(position);
            yield return 0;
            SetBlock(position, block);
        }
            yield return 0;
    }

    public static IEnumerator SetBlockWithNewChunkNoUpdate(Vector3 position, Block block)
    {
        Chunk c = GetChunk(position);
        if (c != null)
        {
            c.SetBlockNoUpdate(position - c.transform.position, block);
        }
        else
        {
            CreateChunk(position);
            yield return 0;
            SetBlockNoUpdate(position, block);
        }
        yield return 0;
    }




    public static IEnumerator SetBlocks(Vector3[] positions, Block[] blocks, MonoBehaviour script)
    {
        // Arrays of different lengths end the coroutine before any write is made.
        if (positions.Length != blocks.Length)
            yield break;
        
        List<Vector3> chunksToUpdate = new List<Vector3>();

        for (int i = 0; i < positions.Length; i++)
        {
            Vector3 chunkPos = GetChunkPos(positions[i]);
            // Each write runs as its own coroutine, which creates a missing chunk and then pauses.
            // Yielding once for each new missing chunk gives that chunk time to register, so later
            // positions in the same chunk find it rather than creating another.
            script.StartCoroutine(SetBlockWithNewChunkNoUpdate(positions[i], blocks[i]));

            if(!chunksToUpdate.Contains(chunkPos))
            {
                chunksToUpdate.Add(chunkPos);
                if (GetChunk(chunkPos) == null)
                    yield return 0;
            }
        }

        // Each touched chunk is rebuilt once, one chunk per frame.
        for (int i = 0; i < chunksToUpdate.Count; i++)
        {
            if (GetChunk(chunksToUpdate[i]) != null)
                GetChunk(chunksToUpdate[i]).UpdateChunk();
            yield return 0;
        }
       
    }

    public static IEnumerator Fill(Vector3 corner1, Vector3 corner2,Block block,MonoBehaviour script)
    {
        int x = Mathf.FloorToInt(corner1.x);
        int y = Mathf.FloorToInt(corner1.y);
        int z = Mathf.FloorToInt(corner1.z);

        int xx  = Mathf.FloorToInt(corner2.x);
        int yy = Mathf.FloorToInt(corner2.y);
        int zz = Mathf.FloorToInt(corner2.z);

        List<Vector3> chunksToUpdate = new List<Vector3>();

        // Steps from corner1 toward corner2 on each axis, including both ends. If two corners
        // share a coordinate, Sign gives 1 for 0, so that loop runs once and fills that one layer.
        for (float i = 0; i != xx - x + Mathf.Sign(xx-x) ; i+= Mathf.Sign(xx-x))
        {
            for(float j = 0; j != yy - y + Mathf.Sign(yy-y); j += Mathf.Sign(yy-y))
            {
                for (float k = 0; k != zz - z + Mathf.Sign(zz-z) ; k += Mathf.Sign(zz-z))
                {
                    // Offsets are added to corner1. With x = 4 and xx = 2 the step is -1, so i
                    // runs 0, -1, -2 and cells 4, 3 and 2 are written.
                    Vector3 blockPos = new Vector3(i, j, k) + new Vector3(x,y,z);
                    Vector3 chunkPos = GetChunkPos(blockPos);
                    script.StartCoroutine(SetBlockWithNewChunkNoUpdate(blockPos, block));

                    if (!chunksToUpdate.Contains(chunkPos))
                    {
                        chunksToUpdate.Add(chunkPos);
                        if (GetChunk(chunkPos) == null)
                        {
                            yield return 0;
                           
                        }
                    }

                   


                }
            }
        }

        for (int i = 0; i < chunksToUpdate.Count; i++)
        {
            if (GetChunk(chunksToUpdate[i]) != null)
                GetChunk(chunksToUpdate[i]).UpdateChunk();
            yield return 0;
        }
        yield return 0;
    }



    public static void CreateChunk(Vector3 pos)
    {
        float chunkSize = cS;
        Vector3 cPos = new Vector3(Mathf.FloorToInt(pos.x / chunkSize) * chunkSize, Mathf.FloorToInt(pos.y / chunkSize) * chunkSize, Mathf.FloorToInt(pos.z / chunkSize) * chunkSize);
        // Places the prefab at the floored origin, and the chunk adds itself to chunks when its
        // Start runs.
        Instantiate(chunkFab, cPos, Quaternion.identity);
        
    }

    /// <summary>
    /// Tries the cell itself, the one above when pos is occupied, or the one below when that is
    /// empty. A position with no chunk reads as null, which is not Block.air, so it takes the
    /// step-up branch.
    /// </summary>
    public static PathNode GetPathNode(Vector3 pos, Vector3 endPos)
    {

        //a solid block here means the node is one block up
        if (GetBlock(pos) != Block.air)
        {
            return GetSimplePathNode(pos + Vector3.up,endPos,11);

        }

        //cost is 11 if theres air below us, otherwise 10
            if (GetBlock(pos - Vector3.up) == Block.air)
            {
                return GetSimplePathNode(pos - Vector3.up,endPos,11);
            }

            return GetSimplePathNode(pos,endPos,10);

    }

    /// <summary>
    /// Rejects the cell unless it and the cell above are air and the cell below is a loaded non-air
    /// block. The distance is truncated before the multiply, so 3.7 units gives 30.
    /// </summary>
    public static PathNode GetSimplePathNode(Vector3 pos, Vector3 endPos, int cost)
    {
        //this is where the ai can move to


        //make sure theres no collision with this block or the top block
        if (GetBlock(pos) != Block.air)
            return null;

        //make sure theres no collision with the center of the block and the top block
        if (GetBlock(pos + Vector3.up) != Block.air)
        {
            return null;
        }

        //ai shoudlnt be able to walk on thin air
        if (GetBlock(pos - Vector3.up) == Block.air || GetBlock(pos - Vector3.up) == null )
        {
            return null;
        }

        //return a new pathnode
        return new PathNode()
        {
            position = pos,
            cost = cost,
            distance = (int)Vector3.Distance(pos, endPos) * 10
        };
    }









}
