/*
 * Runs a per-frame world generator for a block type T, where subclasses supply the conditions and
 * the block creation and removal. Each Update goes through UpdateWorld, which removes blocks first
 * and then generates new ones, but only when UpdateWorldRequired holds. InitWorld must run first:
 * it works out the first block's parameters, does an initial pass and then enables the component.
 * _generatedBlocks holds the live blocks, and _nextGeneratedBlock is refreshed after each
 * successful generation.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ConditionalGenerator<T> : MonoBehaviour
{
    protected List<T> _generatedBlocks;
    protected T _nextGeneratedBlock;

    protected abstract bool UpdateWorldRequired();

    protected abstract bool RemovalRequired(T block);

    protected abstract bool GenerationAllowed();

    protected abstract void Remove(T block);

    protected abstract T GetNextGeneratedBlock();

    protected abstract void CalcNextBlockGenerationParameters();

    protected abstract T GenerateNextBlock();

    protected virtual void Awake()
    {
        _generatedBlocks = new List<T>();
    }

    protected virtual void Update()
    {
        UpdateWorld();
    }

    protected virtual void InitWorld()
    {
        // The first block's parameters must exist before the first generation pass.
        CalcNextBlockGenerationParameters();
        _nextGeneratedBlock = GetNextGeneratedBlock();
        UpdateWorld();
        // Update only runs once this is set, so InitWorld starts the per-frame loop.
        enabled = true;
    }

    protected virtual void UpdateWorld()
    {
        if (!UpdateWorldRequired())
            return;

        CheckRemoval();
        CheckGeneration();
    }

    protected virtual void CheckRemoval()
    {
        // The loop walks backwards so that RemoveAt(i) does not shift blocks that are still to be
        // checked.
        for (var i = _generatedBlocks.Count - 1; i >= 0; i--)
        {
            var block = _generatedBlocks[i];
            if (RemovalRequired(block))
            {
                Remove(block);
                _generatedBlocks.RemoveAt(i);
            }
        }
    }

    protected virtual void CheckGeneration()
    {
        while (GenerationAllowed())
        {
            var block = GenerateNextBlock();
            // A null block ends the loop. Without this, a GenerationAllowed that stays true would
            // spin forever.
            if (block != null)
            {
                _generatedBlocks.Add(block);
                CalcNextBlockGenerationParameters();
                _nextGeneratedBlock = GetNextGeneratedBlock();
            }
            else
            {
                return;
            }
        }
    }
}
