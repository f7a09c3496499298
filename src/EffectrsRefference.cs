using UnityEngine;

/// <summary>
/// Scene-wide holder of effect prefabs. Awake stores the newest instance in Instance, so bombs and
/// bonuses can hand these prefabs to the pooling helpers. A later instance replaces an earlier one.
/// </summary>
public class EffectrsRefference : MonoBehaviour
{
    public static readonly string PoolName = "EffectsPool";

    public static EffectrsRefference Instance
    { get; private set; }

    [SerializeField]
    public GameObject RobotExplosion;
    [SerializeField]
    public GameObject ObstacleExplosion;
    [SerializeField]
    public GameObject Jet;
    [SerializeField]
    public GameObject JetPerfect;
    [SerializeField]
    public GameObject CollectHard;
    [SerializeField]
    public GameObject CollectChest;
    [SerializeField]
    public GameObject PopUpCollectSoft;
    [SerializeField]
    public GameObject NewCharacter;
    [SerializeField]
    public GameObject BoughtCharacter;

    void Awake()
    {
        Instance = this;
    }
}
