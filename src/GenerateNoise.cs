using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class NoiseField {

	public float noiseOffsetX;
	public float noiseOffsetY;
	public float noiseScaleX = 0.1f;
	public float noiseScaleY = 0.1f;
	public float maxHeight = 16;
	public int blockIndex = 1;

	public float GetValue (float x, float y)
	{
		float noiseX = (x + noiseOffsetX) * noiseScaleX;
		float noiseY = (y + noiseOffsetY) * noiseScaleY;
		float noiseHeight = Mathf.PerlinNoise(noiseX, noiseY);
		// Perlin output (0..1) times maxHeight/chunkSize, so chunkSize*noise below gives up to
		// maxHeight blocks. With chunkSize 16 and maxHeight 8, the ratio is 0.5 and the peak is 8
		// blocks.
		float blocksPerUnit = maxHeight / Chunk.chunkSize;
		return noiseHeight * blocksPerUnit;
	}

}

public class GenerateNoise : MonoBehaviour {

	public List<NoiseField> noiseFields;
	List<Vector3> chunks;
	public int chunksX = 5;
	public int chunksZ = 5;
	
	void Start()
	{
		// An existing saved map folder is loaded instead of generating new terrain.
		if (System.IO.Directory.Exists(Application.persistentDataPath + "/Maps/TheMap")) {
			StartCoroutine (WorldSerializer.LoadMap ("TheMap"));
		} else {
			chunks = new List<Vector3> ();
			SpawnChunks ();
			StartCoroutine (ShowMeTheNoise ());
		}
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.G))
		{
			// A loaded map spawned no chunks here, so its ground chunks are the ones raised again.
			if (chunks == null)
				chunks = World.chunks.FindAll(c => c.transform.position.y == 0).ConvertAll(c => c.transform.position);
			StartCoroutine(ShowMeTheNoise());
		}
	}

	IEnumerator ShowMeTheNoise ()
	{
		// One frame passes between creating, filling and meshing the chunks.
		yield return null;
		
		GenerateNoiseForChunks ();
		
		yield return null;
		
		StartCoroutine (UpdateChunks());		
	}
	
	void SpawnChunks ()
	{
		for (int x = 0; x < chunksX; x++) {
			for (int z = 0; z < chunksZ; z++) {
				// Chunk origins are in block units, e.g. x 2 gives x 2*chunkSize.
				Vector3 chunkPos = new Vector3(x, 0, z) * Chunk.chunkSize;
				World.CreateChunk(chunkPos);
				chunks.Add (chunkPos);
			}
		}
	}
	
	void GenerateNoiseForChunks ()
	{
		//for every chunk in chunks
		for (int c = 0; c < chunks.Count; c++) {
			//get a reference to the chunk itself
			Chunk chunk = World.GetChunk(chunks[c]);
			//store the result of our GetChunkNoise call inside the chunk's blockarray
			chunk.SetBlockArray(GetChunkNoise(chunks[c]));
		}
	}
	
	//the function to keep all our chunk updating together
	IEnumerator UpdateChunks ()
	{
		//so we'need to loop for each chunk, but its not worth storing
		//a reference to the chunk each time for a foreach statement
		//so we're going to use Vector3 because its a struct
		foreach (Vector3 chunkPos in chunks) {
			World.GetChunk (chunkPos).UpdateChunk ();
			// One chunk is rebuilt per frame to spread the cost.
			yield return null;
		}
	}
	
	Block[,,] GetChunkNoise (Vector3 chunkPos)
	{
		//create a blocks array to store our noise block data
		Block[,,] blocks = new Block[Chunk.chunkSize, Chunk.chunkSize, Chunk.chunkSize];
		//for each column of blocks
		for (int x = 0; x < Chunk.chunkSize; x++) {
			for (int z = 0; z < Chunk.chunkSize; z++) {
				float noise = 0;
				int blockIndex = 0;
				// The field with the highest value picks the column's block. Ties keep the earlier
				// field, and if every field returns 0 the index stays 0.
				foreach (NoiseField noiseField in noiseFields) {
					float oldNoise = noise;
					noise = Mathf.Max(noise, noiseField.GetValue(chunkPos.x + x, chunkPos.z + z));
					if (noise != oldNoise) {
						blockIndex = noiseField.blockIndex;
					}
				}
				//for each block above that column
				for (int y = 0; y < Chunk.chunkSize; y++) {
					// Height cannot exceed chunkSize because y stops there.
					if (y < Mathf.RoundToInt(Chunk.chunkSize * noise)) {
						blocks[x, y, z] = Block.GetBlock((byte)blockIndex);
					} else {
						blocks[x, y, z] = Block.air;
					}
				}
			}
		}
		
		return blocks;
	}

}
