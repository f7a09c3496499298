/*
 * Streams pooled track tiles along Z ahead of the player and hides those left behind. LoadWorld
 * caches the player position and then loads every tile prefab, named W{world}T{tile}, from
 * Resources into loaded. It lays them end to end and activates only those within range. After
 * that, UpdateTiles loops every frame: it hides passed tiles and re-places pooled tiles one by one
 * by moving _spawnEndZ. CalcNextTile advances the world and tile indices in order, then picks
 * worlds at random once the last one is passed.
 */
using BombIt;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pooling;
using UI;
using UniRx;
using UnityEngine;
using Utility;

public class EnvironmentGenerator : MonoBehaviour
{
    /// <summary>
    /// These distances are measured from the player's Z: how far ahead tiles must reach, and how
    /// far behind a tile's end may fall before it is hidden.
    /// </summary>
    [SerializeField] float _distanceAhead =   1300f;
    [SerializeField] float _distancePast =     200f;
    [SerializeField] float _spawnPosZ = 15f;
    [SerializeField] float _spawnPosY;
    [SerializeField] int _maxInstancesAmount = 100;
    [SerializeField]
    private WorldGenerationSetConfig egConfig;
    
    protected WorldGenerationSetConfig _config;   
    protected int _currentWorldIdx;
    /// <summary>
    /// Starting at -1 makes the first generated tile number 0, which is W01T00.
    /// </summary>
    protected int _currentTileIdx = -1;
    protected int _currentWorldNum => _currentWorldIdx + 1;
    protected int _currentTileNum => _currentTileIdx + 1;
    protected WorldPars _currentWorld;
    protected Vector3 _currentSpawnPos;
    protected float _spawnEndZ;
    private float _playerTrPositionZ;
    protected Transform _worldRoot;

    protected WorldTileBlock _nextGeneratedBlock;
    /// <summary>
    /// Set once the world index runs past the last world. From then on, CalcNextWorld picks worlds
    /// at random until ResetVariables.
    /// </summary>
    private bool _oveflow;

    /// <summary>
    /// Holds one pooled instance per tile prefab, found by its Name. The same instance is moved and
    /// reused each time its tile comes up again.
    /// </summary>
    public List<WorldTileBlock> loaded = new List<WorldTileBlock>();
    /// <summary>
    /// Looked up again on every access, so it follows the current character instance.
    /// </summary>
    protected Transform _playerTr => BombIt.Character.Instance.GetTransform();

    void Awake()
    {
        LoadWorld(egConfig);
        RewardPopup.Reset.Subscribe(x=> ReinitWorld()).AddTo(this);

    }

    public void ReinitWorld()
    {
        WorldTileBlock.ShowHidden();
        ResetVariables();
        // This uses the Z cached in PrepareWorld, not the player's current position.
        _spawnEndZ = _playerTrPositionZ - _spawnPosZ;
        StartCoroutine(CheckGeneration());
    }

    public void ResetVariables()
    {
        _currentWorldIdx = 0;            
        _currentWorld = null;
        _currentTileIdx = -1;
        _currentSpawnPos = Vector3.zero;
        _spawnEndZ = 0;
        _oveflow = false;
    }

    /// <summary>
    /// World 0 numbers its tiles from 0 to TilesCount-1, and the other worlds from 1 to TilesCount.
    /// With TilesCount 3, world 0 yields T00, T01 and T02, and then the next world starts at index
    /// 0, which is tile T01.
    /// </summary>
    protected virtual void CalcNextTile()
    {
        if (_currentWorld == null)
        {
            _currentWorld = _config.Worlds[0];
        }

        if (_currentWorldIdx == 0)
        {
            if ((++_currentTileIdx) >= _currentWorld.TilesCount - 1)
            {
                CalcNextWorld();
                _currentTileIdx = 0;
            }
        }
        else
        {
            if ((++_currentTileIdx) > _currentWorld.TilesCount - 1)
            {
                CalcNextWorld();
                _currentTileIdx = 0;
            }
        }
    }

    private string GetTileName(int worldNum, int tileNum)
    {
        // For example, world 1 and tile 0 give "W01T00".
        return $"W{worldNum:D2}T{tileNum:D2}";
    }

    protected void CalcNextWorld()
    {
        if (_config == null)
        {
            Debug.LogError("Config was not assigned.");
        }

        var worldCount = _config.Worlds.Count;

        if ((++_currentWorldIdx) >= worldCount && !_oveflow)
        {
            _oveflow = true;
        }

        if (_oveflow)
        {
            // The upper bound is exclusive, so any index from 0 to worldCount-1 can be drawn.
            _currentWorldIdx = UnityEngine.Random.Range(0, worldCount);

            // Redraws while the picked world still has an active tile, because its pooled
            // instances are still on the track; when every world has one, the pick stands.
            var anyFree = Enumerable.Range(0, worldCount).Any(i => !IsWorldInUse(i));
            while (anyFree && IsWorldInUse(_currentWorldIdx))
            {
                _currentWorldIdx = UnityEngine.Random.Range(0, worldCount);
            }
        }

        _currentWorld = _config.Worlds[_currentWorldIdx];
    }

    private bool IsWorldInUse(int worldIdx)
    {
        var world = _config.Worlds[worldIdx];
        // This uses the same tile number range as loading: 0 to TilesCount-1 for world 0, and 1 to
        // TilesCount otherwise.
        for (int i = worldIdx==0? 0: 1; i <= (worldIdx==0 ? world.TilesCount-1 :world.TilesCount); i++)
        {
            var b = loaded.Find(f => f.Name == GetTileName(worldIdx + 1, i));
            if (b == null)
            {
                // A missing tile is logged and skipped, so it never counts as in use.
                Debug.LogError(GetTileName(worldIdx + 1, i) + " is null");
                continue;

            }

            if (b.gameObject.activeInHierarchy)
                return true;
        }

        return false;
    }

    protected void PrepareWorld()
    {
        _worldRoot = transform;
        _spawnEndZ = _playerTr.position.z - _spawnPosZ;          
        // The cached Z is reused by ReinitWorld and by the reset after loading.
        _playerTrPositionZ= _playerTr.position.z;           
    }

    protected void OnWorldDefChanged()
    {
        PrepareWorld();       
        StartCoroutine(LoadRestOfBlocksAsync());
    }

    IEnumerator LoadRestOfBlocksAsync()
    {
        string path = null;
        ResourceRequest rr = null;
        int wIdx = 1;
        foreach (var wrld in _config.Worlds)
        {
            for (var tIdx = wIdx==1? 0: 1; tIdx <= (wIdx == 1 ? wrld.TilesCount-1 : wrld.TilesCount); tIdx++)
            {
                // The path has the same W##T## pattern as GetTileName, with the world number
                // starting at 1.
                path = $"World\\W{wIdx:D2}T{tIdx:D2}";

                rr = Resources.LoadAsync(path, typeof(GameObject));
                while (!rr.isDone)
                {
                    yield return null;
                }

                if (rr.asset != null)
                {
                    loaded.Add((rr.asset as GameObject).Pool<WorldTileBlock>());
                    var tr = loaded[loaded.Count - 1].transform;

                    var block = loaded[loaded.Count - 1].GetComponent<WorldTileBlock>();

                    // The pivot sits past the current end by the tile's start offset, and the end
                    // then moves by the tile's full length. For example, with the end at 0, a
                    // start offset of 5 and an end offset of 10, the pivot is at 5 and the new end
                    // is at 15.
                    _currentSpawnPos = new Vector3(_currentSpawnPos.x, _spawnPosY,
                                                            _spawnEndZ + block.GetDistanceFromPivotToStart);
                    _spawnEndZ += block.GetDistanceFromPivotToStart + block.GetDistanceFromPivotToEnd;
                    tr.position = _currentSpawnPos;
                    // Only tiles whose start is still within _distanceAhead of the player stay
                    // visible during loading.
                    loaded[loaded.Count - 1].gameObject.SetActive(GenerationAllowed());
                    yield return Wait.ForFixedUpdate;
                }
                else
                {
                    Debug.LogWarning("Got no prefab for " + path);
                }


            }
            wIdx++;
        }

        // Resetting the end point lets the generation loop re-lay tiles from the player's cached
        // position, beginning with W01T00.
        _spawnEndZ = _playerTrPositionZ - _spawnPosZ;

        Debug.LogWarning("All blocks loaded");

        StartCoroutine(UpdateTiles());
        yield return null;
    }
    IEnumerator UpdateTiles()
    {
        while(true)
        {
            
            // Each pass waits for removal and generation to finish before it waits one more frame.
            yield return StartCoroutine(UpdateWorld());
            yield return null;
        }

    }
    protected IEnumerator UpdateWorld()
    {
        if (UpdateWorldRequired())
        {
            yield return StartCoroutine(CheckRemoval());
            yield return StartCoroutine(CheckGeneration());
        }
    }

    protected IEnumerator CheckGeneration()
    {
        while (GenerationAllowed())
        {
            // The block is fetched for the current indices before CalcNextTile advances them.
            _nextGeneratedBlock = GetNextGeneratedBlock();
            var block = GenerateNextBlock();
            CalcNextTile();
            yield return null;

        } 
        yield return null;
    }

    protected WorldTileBlock GetNextGeneratedBlock()
    {
        return  loaded.Find(f => f.Name == GetTileName(_currentWorldNum, _currentTileNum));
    }

    protected WorldTileBlock GenerateNextBlock()
    {
        // A tile that is not in loaded is logged and skipped, but the loop still advances to the
        // next tile.
        if (_nextGeneratedBlock == null)
        {
            Debug.LogErrorFormat("Could not generate W{0:D2}T{1:D2} WN:{2}", _currentWorldNum, _currentTileNum, _currentWorld.WorldName);
            return null;
        }

        var blockTr = _nextGeneratedBlock.gameObject.transform;

        blockTr.gameObject.SetActive(true);
        var block = blockTr.GetComponent<WorldTileBlock>();

        _currentSpawnPos = new Vector3(_currentSpawnPos.x, _spawnPosY,
                                                _spawnEndZ + block.GetDistanceFromPivotToStart);
        _spawnEndZ += block.GetDistanceFromPivotToStart + block.GetDistanceFromPivotToEnd;

        blockTr.position = _currentSpawnPos;

        return blockTr.GetComponent<WorldTileBlock>();
    }

    protected bool GenerationAllowed()
    {
        // Generation continues until the laid-out track ends at least _distanceAhead past the
        // player.
        return _spawnEndZ < _playerTr.position.z + _distanceAhead;
    }

    protected IEnumerator CheckRemoval()
    {
        foreach (var b in loaded)
        {
            // This yields once per tile, so a full pass over loaded takes as many frames as there
            // are tiles.
            if (RemovalRequired(b))
            {
                if (Remove(b))
                {
                }
            }
            yield return null;

        }
           
        yield return null;
    }

    protected bool RemovalRequired(WorldTileBlock block)
    {
        // A tile is removed once its far end is more than _distancePast behind the player.
        return (block.transform.position.z + block.GetDistanceFromPivotToEnd) < (_playerTr.position.z - _distancePast);
    }

    protected bool Remove(WorldTileBlock block)
    {
        // The return is true only when a visible tile was hidden.
        if (block.isActiveAndEnabled)
        {
            block.gameObject.SetActive(false);
            return true;
        }
        return false;
    }

    protected bool UpdateWorldRequired()
    {
        return _playerTr != null && _config != null;
    }

    public virtual void SetRoot(Transform root)
    {
        _worldRoot = root;
    }

    public virtual void LoadWorld(WorldGenerationSetConfig config)
    {
        _config = config;
        
        OnWorldDefChanged();
    }
}
