using UnityEngine;

namespace Pooling
{
    /// <summary>
    /// A pooled copy of a prefab. PoolRef is the pool it belongs to (set by PoolingExt);
    /// Commission readies it when taken, Decommission hides it and gives it back.
    /// </summary>
    public interface IGenericPoolElement
    {
        Transform transform { get; }
        int PoolRef { get; set; }
        bool IsAvailable { get; }
        void Commission();
        void Decommission();
    }
}
