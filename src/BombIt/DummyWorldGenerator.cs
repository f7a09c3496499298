/*
 * Builds a grid of ground tiles as children of this object and scatters randomly placed obstacles
 * on every tile outside the first row. Start, and OnValidate in play mode, first queue every
 * existing child for destruction and then regenerate. The old children are destroyed only at end
 * of frame, so old and new tiles briefly coexist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BombItCore;

namespace BombIt
{
    public class DummyWorldGenerator : MonoBehaviour
    {
        [SerializeField] private Vector2 WorldSize;
        [SerializeField] private GameObject Ground;
        [SerializeField] private GameObject Obstacle;
        [SerializeField] private int obstaclePerBlock = 1;

        [SerializeField] float worldScale = 10;

        void OnValidate()
        {
            // Coroutines run only in play mode, so the old world can only be cleared there.
            if (!Application.isPlaying) return;
            ClearWorld();
            GenerateWorld();
        }

        System.Collections.IEnumerator Destroy(GameObject go)
        {
            // Defers the destruction until after the frame finishes, rather than removing the
            // object during the caller's loop.
            yield return Utility.Wait.EndOfFrame;
            Object.DestroyImmediate(go);
        }

        // Start is called before the first frame update
        void Start()
        {
            ClearWorld();
            GenerateWorld();
        }

        void ClearWorld()
        {
            foreach (Transform t in GetComponentsInChildren<Transform>())
            {
                // Excludes the root transform so only generated content is removed.
                if (t != transform) StartCoroutine(Destroy(t.gameObject));
            }
        }

        void GenerateWorld()
        {
            for (int i = 0; i < WorldSize.x; i++)
            {
                for (int j = 0; j < WorldSize.y; j++)
                {
                    // Tiles are spaced 10 × worldScale apart and centred on x but not z: with
                    // WorldSize.x = 4 and worldScale = 1, i = 0 gives x = −20.
                    var ground = Instantiate(Ground, transform.position + new Vector3(i - WorldSize.x / 2f, 0, j) * 10 * worldScale, Quaternion.identity, transform);
                    ground.transform.localScale = Vector3.one * worldScale;
                    // Row j = 0 stays free of obstacles.
                    if (j != 0)
                    {
                        for (int k = 0; k < obstaclePerBlock; k++)
                        {
                            // The integer Random.Range excludes its upper bound, so each offset is
                            // −5..4, scaled by worldScale and parented to its tile.
                            Instantiate(Obstacle, new Vector3(Random.Range(-5, 5), 0.5f, Random.Range(-5, 5)) * worldScale + ground.transform.position, Quaternion.identity, ground.transform);
                        }
                    }
                }
            }
        }
    }
}
