/*
 * Hands its serialized config to the referenced generator at Start.
 */
using UnityEngine;

public class EnvironmentGeneratorExample : MonoBehaviour
{
    [SerializeField] private EnvironmentGenerator _envGen;
    [SerializeField] private WorldGenerationSetConfig _config;
    [SerializeField] private Transform _playerTr;

    void Start()
    {
        _envGen.LoadWorld(_config);
    }
}
