/*
 * Defines the world's block types as shared static instances. Each instance adds itself to the
 * blocks list when it is built, and GetBlock turns a stored byte back into its instance.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Block {

    /// <summary>
    /// Index 0 marks air: Chunk skips such cells and draws faces against them. Chunk.DrawFace picks
    /// the texture tile from this value.
    /// </summary>
    public byte index;
    public string name;
    public bool isTransparent;
    public static List<Block> blocks = new List<Block>();

    /// <summary>
    /// These statics are created in order, and each constructor call adds its own block, so blocks
    /// holds the nine types in index order.
    /// </summary>
    public static Block air = new Block(0, "Air", true);
    public static Block brick = new Block(1, "Brick", false);
    public static Block cobble = new Block(2, "Cobble", false);
    public static Block sandbrick = new Block(3, "Sandbrick", false);
    public static Block glass = new Block(4, "Glass", true);
    public static Block stonebrick = new Block(5, "Stonebrick", false);
    public static Block sand = new Block(6, "Sand", false);
    public static Block wood = new Block(7, "Wood", false);
    public static Block stone = new Block(8, "Stone", false);







    public Block(byte index, string name, bool isTransparent)
    {
        this.index = index;
        this.isTransparent = isTransparent;
        this.name = name;

        //add this block
        blocks.Add(this);
    }

    /// <summary>
    /// Maps 1 through 8 to their statics. Both 0 and every value above 8 fall through to air, so an
    /// unknown byte reads back as an empty cell.
    /// </summary>
    public static Block GetBlock(byte index)
    {
        switch (index)
        {
            case 1:
                return Block.brick;
            case 2:
                return Block.cobble;
            case 3:
                return Block.sandbrick;
            case 4:
                return Block.glass;
            case 5:
                return Block.stonebrick;
            case 6:
                return Block.sand;
            case 7:
                return Block.wood;
            case 8:
                return Block.stone;
            default:
                return Block.air;
        }
    }

}
