/*
 * Builds world definitions from tile blocks. AddBlock groups blocks by WorldName and counts them
 * in TilesCount.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class WorldGenerationSetConfig : ScriptableObject
{
    public List<WorldPars> Worlds = new List<WorldPars>();

    internal void AddBlock(WorldTileBlock block)
    {
        var worldParams = Worlds.Find(f => f.WorldName == block.WorldName);

        if (worldParams == null)
        {
            // The constructor increments an int that starts at 0, so a new world starts with one
            // tile.
            Worlds.Add(new WorldPars(block));
        }
        else
        {
            // No check is made for duplicate blocks, so adding the same block twice counts it
            // twice.
            worldParams.TilesCount += 1;
        }
    }
}
[Serializable]
public class WorldPars
{
    public string WorldName = "World Name";
    [Header("Predefined tiles")]
    public int TilesCount;
    
    public WorldPars(WorldTileBlock block)
    {
        WorldName = block.WorldName;
        TilesCount++;
    }
}
