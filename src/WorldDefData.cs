/*
 * Asset listing tile prefabs, each with a probability weight that defaults to 1, along with a
 * spawning pool object.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldDefData : ScriptableObject
{
    public List<WorldElement> Elements;
    public GameObject SpawningPool;


    [System.Serializable]
    public class WorldElement
    {
        public GameObject tileBlock;
        public float probability = 1f;
    }
}
