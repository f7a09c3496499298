/*
 * Loads the "Environment" scene additively at startup, firing the static Loading signal with
 * progress each frame and Loaded once the load finishes. Only the first instance is kept; later
 * copies destroy themselves in Awake.
 */
using System.Collections;
using SignalsFramework;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnvironmentSceneLoader : MonoBehaviour
{
    public static EnvironmentSceneLoader Instance;

    public static readonly Signal<float> Loading = new Signal<float>();
    public static readonly Signal Loaded = new Signal();
    public bool WasLoaded { get; private set; }
    private AsyncOperation _ao;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        StartCoroutine(Load());
    }

    private IEnumerator Load()
    {
        _ao = SceneManager.LoadSceneAsync("Environment", LoadSceneMode.Additive);

        // Progress is fired once per frame until isDone; the frame that sees isDone fires only
        // Loaded, not a final progress value.
        while (!_ao.isDone)
        {
            Debug.Log("progress = " + _ao.progress);
            Loading.Fire(_ao.progress);

            yield return null;
        }

        // Set before Loaded fires, so listeners already read WasLoaded as true.
        WasLoaded = true;
        Loaded.Fire();
        Debug.Log($"{Time.realtimeSinceStartup}: Environment asyncOperation.isDone");
    }
    private void Update()
    {

    }
}
