using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract generator of game world objects.
/// </summary>
/// <typeparam name="T">Generated objects type</typeparam>
public abstract class WorldGenerator<T> : MonoBehaviour
{
    #region Members

    /// <summary>
    /// List of already generated blocks.
    /// </summary>
    protected List<T> _generatedBlocks;

    #endregion

    #region WorldGenerator<T> implementation

    #region Functor objects

    /// <summary>
    /// Determines if world generation is possible.
    /// </summary>
    /// <returns>True if world generation is possible, false otherwise.</returns>
    protected abstract bool UpdateWorldRequired();

    /// <summary>
    /// Determines whether removal of <paramref name="block"/> required.
    /// </summary>
    /// <param name="block">Block to be checked for removal necessity.</param>
    /// <returns>True if removal required, false otherwise.</returns>
    protected abstract bool RemovalRequired(T block);

    /// <summary>
    /// Determines whether generation required.
    /// </summary>
    /// <returns><c>true</c> if generation required; otherwise, <c>false</c>.</returns>
    protected abstract bool GenerationRequired();

    /// <summary>
    /// Removes the resources handled by <paramref name="block"/>.
    /// </summary>
    /// <param name="block">Block to be removed.</param>
    protected abstract void Remove(T block);

    /// <summary>
    /// Factory method for generating new blocks.
    /// </summary>
    /// <returns>New generated object.</returns>
    protected abstract T Generate();

    #endregion

    #region Generator stuff

    /// <summary>
    /// Updates world state: removes unnecessary instances and generates new if needed.
    /// </summary>
    protected virtual void UpdateWorld()
    {
        // Without a player or a world definition, neither removal nor generation runs this frame.
        if (!UpdateWorldRequired())
            return;

        // Blocks left behind are recycled before new ones are asked for in the same pass.
        CheckRemoval();

        CheckGeneration();
    }

    /// <summary>
    /// Checks whether any disposal is needed and removes required instances.
    /// </summary>
    protected virtual void CheckRemoval()
    {
        // Walks backwards so RemoveAt(i) only shifts entries that have already been visited.
        for (int i = _generatedBlocks.Count - 1; i >= 0; --i)
        {
            T block = _generatedBlocks[i];

            if (RemovalRequired(block))
            {
                Remove(block);
                // Resources are released before the block leaves the list, so both stay in step.
                _generatedBlocks.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Checks generation necessity and generates if needed.
    /// </summary>
    protected virtual void CheckGeneration()
    {
        // Generate must move the state that GenerationRequired checks, or this loop never ends
        // within the frame.
        while (GenerationRequired())
        {
            T block = Generate();
            _generatedBlocks.Add(block);
        }
    }

    #endregion

    #region MonoBehaviour implementation

    /// <inheritdoc />
    protected virtual void Awake()
    {
        // Subclasses overriding Awake must call base, or UpdateWorld hits a null list.
        _generatedBlocks = new List<T>();
    }

    /// <inheritdoc />
    protected virtual void Update()
    {
        // Runs every frame, so removal and generation track the player continuously.
        UpdateWorld();
    }

    #endregion

    #region Services implementation

    /// <summary>
    /// Tries to perform additional world initialization step.
    /// </summary>
    protected virtual void InitWorld()
    {
        UpdateWorld();
    }

    #endregion

    #endregion
}
