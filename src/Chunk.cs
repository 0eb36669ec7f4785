/*
 * Holds one cube of chunkSize³ blocks as a Unity component and turns it into a single mesh used
 * for both drawing and collision. Start fills the cube with air, builds the mesh and registers the
 * chunk in World.chunks. After that, World edits cells through SetBlock or SetBlockNoUpdate, using
 * positions relative to the chunk's origin. UpdateChunk rebuilds the whole mesh from the shared
 * vertex, triangle and UV lists, which RenderBlock and DrawFace fill face by face.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chunk : MonoBehaviour {

    public static int chunkSize = 16;
    Block[,,] chunk;
    Mesh voxelMesh;
    List<Vector3> verts = new List<Vector3>();
    List<int> tris = new List<int>();
    List<Vector2> uvs = new List<Vector2>();
    /// <summary>
    /// Each atlas tile spans 0.125 of the texture on both axes, so the atlas is 8 tiles wide,
    /// matching texturesX.
    /// </summary>
    float textureSize = 0.125f;
    int texturesX = 8;


    /// <summary>
    /// Hides the mesh when the chunk's origin is more than 80 units from the object tagged Player.
    /// The collider is not touched, so it stays active.
    /// </summary>
    void Update()
    {
        if (Vector3.Distance(transform.position, GameObject.FindGameObjectWithTag("Player").transform.position) > 80)
            gameObject.GetComponent<MeshRenderer>().enabled = false;
        else
        {
            gameObject.GetComponent<MeshRenderer>().enabled = true;
        }
       
    }

    // Use this for initialization
    void Start () {

        chunk = new Block[chunkSize,chunkSize,chunkSize];

        for (int x = 0; x < chunkSize; x++)
        {
            for (int y = 0; y < chunkSize; y++)
            {
                for (int z = 0; z < chunkSize; z++)
                {
                    chunk[x, y, z] = Block.air;

                }
            }
        }
        // The mesh must exist before UpdateChunk clears and fills it. Registering last means World
        // finds the chunk only once its array and mesh are set up.
        voxelMesh = new Mesh();
        UpdateChunk();
        World.chunks.Add(this);
      
        

	}
	
	public void UpdateChunk()
    {
        
        voxelMesh.Clear();
        verts.Clear();
        tris.Clear();
        uvs.Clear();

        for (int x = 0; x < chunkSize; x++)
        {
            for (int y = 0; y < chunkSize; y++)
            {
                for (int z = 0; z < chunkSize; z++)
                {
                    RenderBlock(x, y, z);
                }
            }
        }

        voxelMesh.vertices = verts.ToArray();
        voxelMesh.triangles = tris.ToArray();
        voxelMesh.uv = uvs.ToArray();
        voxelMesh.RecalculateNormals();
        voxelMesh.Optimize();
        GetComponent<MeshFilter>().mesh = voxelMesh;
        // Clearing sharedMesh first makes the collider take the rebuilt geometry even though the
        // same Mesh object is assigned again.
        GetComponent<MeshCollider>().sharedMesh = null;
        GetComponent<MeshCollider>().sharedMesh = voxelMesh;
    }

    /// <summary>
    /// A face is drawn when the neighbour is outside this chunk, is air, or is transparent while
    /// this block is opaque or of another type. So stone beside glass shows its face and glass
    /// beside glass does not. Every face on the chunk boundary is drawn, because cells in
    /// neighbouring chunks are not checked.
    /// </summary>
    void RenderBlock(int x, int y, int z)
    {
        if (chunk[x, y, z].index == 0)
            return;
        // right face
        if (x + 1 >= chunkSize || chunk[x + 1, y, z].index == 0 || (chunk[x + 1, y, z].isTransparent && (!chunk[x,y, z].isTransparent || chunk[x, y, z].index != chunk[x + 1, y, z].index)))
        {
            DrawFace(x + 1, y, z, Vector3.up, Vector3.forward,true,chunk[x,y,z].index);
        }
        // left face
        if (x - 1 < 0 || chunk[x - 1, y, z].index == 0 || (chunk[x - 1, y, z].isTransparent && (!chunk[x, y, z].isTransparent || chunk[x, y, z].index != chunk[x - 1, y, z].index)))
        {
            DrawFace(x, y, z, Vector3.up, Vector3.forward,false, chunk[x, y, z].index);
        }
        // top face
        if (y + 1 >= chunkSize || chunk[x, y + 1, z].index == 0 || (chunk[x, y + 1, z].isTransparent && (!chunk[x, y, z].isTransparent || chunk[x, y, z].index != chunk[x, y + 1, z].index)))
        {
            DrawFace(x, y + 1, z, Vector3.forward, Vector3.right,true, chunk[x, y, z].index);
        }
        // bottom face
        if (y - 1 < 0 || chunk[x, y - 1, z].index == 0 || (chunk[x, y - 1, z].isTransparent && (!chunk[x, y, z].isTransparent || chunk[x, y, z].index != chunk[x, y - 1, z].index)))
        {
            DrawFace(x, y, z, Vector3.forward, Vector3.right,false, chunk[x, y, z].index);
        }
        // front face
        if (z + 1 >= chunkSize || chunk[x, y, z + 1].index == 0 || (chunk[x, y, z + 1].isTransparent && (!chunk[x, y, z].isTransparent || chunk[x, y, z].index != chunk[x, y, z + 1].index)))
        {
            DrawFace(x, y, z + 1, Vector3.up, Vector3.right, false, chunk[x, y, z].index);
        }

        //back face
        if (z - 1 < 0 || chunk[x, y, z - 1].index == 0 || (chunk[x, y, z - 1].isTransparent && (!chunk[x, y, z].isTransparent || chunk[x, y, z].index != chunk[x, y, z - 1].index)))
        {
            DrawFace(x, y, z, Vector3.up, Vector3.right, true, chunk[x, y, z].index);
        }
    }
    /// <summary>
    /// Adds a unit quad with corners at the origin, +right, +right+up and +up. Setting inversed
    /// reverses the triangle winding so the quad faces the other way, which is why each pair of
    /// opposite faces passes opposite flags.
    /// </summary>
    void DrawFace(int x, int y, int z, Vector3 up, Vector3 right, bool inversed, byte index)
    {
        int count = verts.Count;
        verts.Add(new Vector3(x, y, z));
        verts.Add(new Vector3(x, y, z) + right);
        verts.Add(new Vector3(x, y, z) + right + up);
        verts.Add(new Vector3(x, y, z) + up);

        if (!inversed)
        {
            tris.Add(count + 0);
            tris.Add(count + 1);
            tris.Add(count + 2);
            tris.Add(count + 2);
            tris.Add(count + 3);
            tris.Add(count + 0);
        }

        else
        {
            tris.Add(count + 2);
            tris.Add(count + 1);
            tris.Add(count + 0);
            tris.Add(count + 0);
            tris.Add(count + 3);
            tris.Add(count + 2);
        }
        float adder = index;
        // For indices 1 to 8 the tile column is index - 1 and the row is 0. For glass (4) this
        // gives column 3, so u runs from 0.375 to 0.5 and v from 0.875 to 1, since rows count down
        // from the top of the texture.
        Vector2 texturePos = new Vector2(index - Mathf.FloorToInt(adder / (texturesX + 1)) * texturesX - 1 , Mathf.FloorToInt(adder / (texturesX + 1)));
        uvs.Add(new Vector2(texturePos.x * textureSize , 1f - (texturePos.y * textureSize + textureSize)));
        uvs.Add(new Vector2(texturePos.x * textureSize + textureSize , 1f - (texturePos.y * textureSize + textureSize)));
        uvs.Add(new Vector2(texturePos.x * textureSize + textureSize , 1f - ( texturePos.y * textureSize)));
        uvs.Add(new Vector2(texturePos.x * textureSize , 1f - (texturePos.y  * textureSize)));
    }
    /// <summary>
    /// The position is relative to the chunk and floored on each axis. A value outside 0 to
    /// chunkSize - 1 throws IndexOutOfRangeException.
    /// </summary>
    public void SetBlock(Vector3 position, Block block)
    {
        int x = Mathf.FloorToInt(position.x);
        int y = Mathf.FloorToInt(position.y);
        int z = Mathf.FloorToInt(position.z);
        chunk[x, y, z] = block;
        UpdateChunk();
    }

    /// <summary>
    /// Leaves the mesh and collider stale until UpdateChunk runs, so a batch of edits can rebuild
    /// each chunk once.
    /// </summary>
    public void SetBlockNoUpdate(Vector3 position, Block block)
    {
        int x = Mathf.FloorToInt(position.x);
        int y = Mathf.FloorToInt(position.y);
        int z = Mathf.FloorToInt(position.z);
        chunk[x, y, z] = block;
   
    }

    public Block GetBlock(Vector3 position)
    {
        int x = Mathf.FloorToInt(position.x);
        int y = Mathf.FloorToInt(position.y);
        int z = Mathf.FloorToInt(position.z);
        return chunk[x, y, z];
    }

    public Block[,,] GetBlockArray()
    {
        return chunk;
    }

    public void SetBlockArray(Block[,,] c)
    {
        chunk = c;
    }

    /// <summary>
    /// Reruns Start, which resets every cell to air, rebuilds the mesh and adds the chunk to
    /// World.chunks again.
    /// </summary>
    public void Initialize()
    {
        Start();
    }
}
