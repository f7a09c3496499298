using System;
using System.Linq;
using BombIt;
using PathologicalGames;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Sequential generator.
/// </summary>
public class WorldGeneratorSequential : WorldGenerator<WorldTileBlock>
{

    #region Members

    /// <summary>
    /// Root of parts of the game world.
    /// </summary>
    [SerializeField]
    private Transform worldRoot;

    /// <summary>
    /// Distance ahead of the player to generate the world.
    /// </summary>
    [SerializeField]
    private float distanceAhead = 1300.0f;

    /// <summary>
    /// Distance past the player to remove the world.
    /// </summary>
    [SerializeField]
    private float distancePast = 200.0f;

    /// <summary>
    /// The world generation restrictions flag.
    /// </summary>
    [SerializeField]
    private bool _useGenerationLimits = false;

    /// <summary>
    /// The generation start z.
    /// </summary>
    [SerializeField]
    private float _startGenerationZ = 0.0f;

    /// <summary>
    /// The generation end z.
    /// </summary>
    [SerializeField]
    private float _endGenerationZ = 500.0f;

    /// <summary>
    /// The world's start position y.
    /// </summary>
    [SerializeField]
    private float _startPositionY = -1.0f;

    /// <summary>
    /// Spawn point of the blocks: end of the last block.
    /// </summary>
    protected Vector3 _spawnPoint;

    /// <summary>
    /// World definition resource.
    /// </summary>
    protected WorldDefData worldDef;

    /// <summary>
    /// Pool used for world blocks.
    /// </summary>
    protected SpawnPool worldBlocksPool;

    /// <summary>
    /// The player transform.
    /// </summary>
    protected Transform playerTr;

    /// <summary>
    /// Pool object instance.
    /// </summary>
    protected GameObject ObjectsPool;

    /// <summary>
    /// The world's length.
    /// </summary>
    protected float _worldLength;

    #endregion

    #region WorldGenerator<WorldTileBlock> implementation

    /// <summary>
    /// Generate first blocks according to settings.
    /// </summary>
    protected override void InitWorld()
    {
        // With limits the first join point is at x = 0, on the start z.
        if (_useGenerationLimits)
            _spawnPoint = new Vector3(0.0f, _startPositionY, _startGenerationZ);
        else
        {
            // Without limits playerTr must already be set through InitPlayer, since it is read
            // here before UpdateWorldRequired is checked.
            _spawnPoint = playerTr.position - Vector3.forward * distancePast;
            // Keeps the player's x and z but forces the configured tile height.
            _spawnPoint = new Vector3(_spawnPoint.x, _startPositionY, _spawnPoint.z);
        }
        
        // Fills the world at once instead of waiting for the next Update.
        base.UpdateWorld();
    }

    /// <summary>
    /// Instantiate random tile and calculate spawn point for next.
    /// </summary>
    protected override WorldTileBlock Generate()
    {
        WorldTileBlock block = SpawnRandomBlock(_spawnPoint);

        // The next join point is this block's EndPoint in world space. For example, a pivot at z =
        // 100 with EndPoint 50 ahead gives a next spawn z of 150.
        _spawnPoint = block.transform.position + (block.EndPoint.position - block.transform.position);

        return block;
    }

    /// <summary>
    /// Determines whether generation required.
    /// </summary>
    /// <returns><c>true</c> if generation required; otherwise, <c>false</c>.</returns>
    protected override bool GenerationRequired()
    {
        // With limits, generation stops once the join point leaves the start–end range. A tile
        // starting at z = 480 with an end of 500 is still placed and may reach past 500.
        if (_useGenerationLimits)
        {
            if (_spawnPoint.z > _endGenerationZ)
                return false;

            if (_spawnPoint.z < _startGenerationZ)
                return false;
        }

        // Keeps adding tiles until the join point is distanceAhead beyond the player. With the
        // player at z = 0 and the default 1300, tiles are added until the spawn z reaches 1300.
        return _spawnPoint.z - playerTr.transform.position.z < distanceAhead;
    }

    /// <summary>
    /// Recycles spawned object by spawn pool.
    /// </summary>
    protected override void Remove(WorldTileBlock block)
    {
        // Hands the block back to the pool and reparents it under the pool's transform.
        worldBlocksPool.Despawn(block.transform, worldBlocksPool.transform);
    }

    /// <summary>
    /// Determines whether removal of <paramref name="block" /> required.
    /// </summary>
    protected override bool RemovalRequired(WorldTileBlock block)
    {
        Vector3 blockChunkPosition = block.transform.position;
        // The block goes once its end z plus distancePast falls behind the player. An end at z =
        // 300 with distancePast 200 is removed when the player passes z = 500.
        return blockChunkPosition.z + (block.EndPoint.position - block.transform.position).z + distancePast <
               playerTr.transform.position.z;
    }

    /// <summary>
    /// Determines if world generation is possible.
    /// </summary>
    /// <returns>True if world generation is possible, false otherwise.</returns>
    protected override bool UpdateWorldRequired()
    {
        // Nothing is generated until both InitPlayer and LoadWorld have been called.
        return playerTr != null && worldDef != null;
    }

    #endregion

    #region IWorldGenerator implementation

    /// <summary>
    /// Spawns the random block.
    /// </summary>
    /// <param name="startPoint">Block spawn point.</param>
    /// <returns>new generated block.</returns>
    protected virtual WorldTileBlock SpawnRandomBlock(Vector3 startPoint)
    {
        WorldDefData.WorldElement element = GetRandomElement();

        Transform block = worldBlocksPool.Spawn(element.tileBlock);

        WorldTileBlock result = block.GetComponent<WorldTileBlock>();

        block.SetParent(worldRoot);

        // Shifts the pivot so StartPoint lands on startPoint. If StartPoint sits 10 units behind
        // the pivot, the pivot goes 10 units ahead of startPoint.
        block.position = startPoint - (result.StartPoint.position - result.transform.position);

        return result;
    }

    /// <summary>
    /// Gets the random element.
    /// </summary>
    /// <returns>The random element.</returns>
    protected virtual WorldDefData.WorldElement GetRandomElement()
    {
        // The integer Range excludes its upper bound, so every element is equally likely. An empty
        // Elements list makes the lookup throw.
        return worldDef.Elements[Random.Range(0, worldDef.Elements.Count)];
    }

    /// <summary>
    /// Inits the player.
    /// </summary>
    /// <param name="playerTr">Player tr.</param>
    public virtual void InitPlayer(Transform playerTr)
    {
        this.playerTr = playerTr;
    }

    /// <summary>
    /// Sets the root.
    /// </summary>
    /// <param name="root">New world root.</param>
    public virtual void SetRoot(Transform root)
    {
        worldRoot = root;
    }

    /// <summary>
    /// Callback fires when worldDef field changed
    /// </summary>
    protected virtual void OnWorldDefChanged()
    {
        PrepareWorld();
        InitWorld();
    }

    /// <summary>
    /// Prepares the world according to world definition.
    /// </summary>
    protected virtual void PrepareWorld()
    {
        // Blocks from the previous definition go back to their pool before it is replaced, and
        // leave the list of generated blocks.
        if (worldBlocksPool != null)
            worldBlocksPool.DespawnAll();
        _generatedBlocks.Clear();

        if (ObjectsPool != null)
        {
            Destroy(ObjectsPool);
            worldBlocksPool = null;
        }

        // Each load builds a fresh pool from the definition's own prefab.
        ObjectsPool = Instantiate(worldDef.SpawningPool);
        worldBlocksPool = ObjectsPool.GetComponent<SpawnPool>();
        
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Loads the world definition.
    /// </summary>
    /// <param name="data">World definition resource.</param>
    public virtual void LoadWorld(WorldDefData data)
    {
        worldDef = data;
        OnWorldDefChanged();
    }

    /// <summary>
    /// Loads the world definition with given restrictions.
    /// </summary>
    /// <param name="data">World definition resource.</param>
    /// <param name="startGenerationZ">The start generation z.</param>
    /// <param name="worldLength">The world's length.</param>
    /// <param name="positionY">The Y axis position of tiles.</param>
    public virtual void LoadWorld(WorldDefData data, float startGenerationZ, float worldLength, float positionY)
    {
        _useGenerationLimits = true;
        _startGenerationZ = startGenerationZ;
        _worldLength = worldLength;
        // For example, a start of 1000 and a length of 500 give an end of 1500.
        _endGenerationZ = startGenerationZ + worldLength;
        _startPositionY = positionY;
        
        // The limits are set first so that InitWorld, run by LoadWorld, places tiles within them.
        LoadWorld(data);
    }

    /// <summary>
    /// Sets the minimum generation z restriction.
    /// </summary>
    /// <param name="minGenerationZ">The actual restriction value.</param>
    public virtual void SetMinGenerationZ(float minGenerationZ)
    {
        _useGenerationLimits = true;
        _startGenerationZ = minGenerationZ;
        // Resets the join point to the new start at x = 0. The world only fills in on the next
        // UpdateWorld.
        _spawnPoint = new Vector3(0.0f, _startPositionY, _startGenerationZ);
    }

    /// <summary>
    /// Sets the maximum generation z restriction.
    /// </summary>
    /// <param name="maxGenerationZ">The actual restriction value.</param>
    public virtual void SetMaxGenerationZ(float maxGenerationZ)
    {
        _useGenerationLimits = true;
        _endGenerationZ = maxGenerationZ;
    }

    /// <summary>
    /// Clears all blocks and builds world from the generator start point.
    /// </summary>
    public virtual void ClearAndBuild()
    {
        // Recycles every block regardless of distance, then rebuilds from the start point.
        foreach (var block in _generatedBlocks) 
            worldBlocksPool.Despawn(block.transform, worldBlocksPool.transform);

        _generatedBlocks.Clear();
        
        InitWorld();
    }

    #endregion
}
