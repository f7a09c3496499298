using DarkTonic.MasterAudio;

/// <summary>
/// The game's named sounds, each played once through MasterAudio under the same name. The
/// methods are parameterless so they can be added as button listeners.
/// </summary>
public static class SFX
{
    public static void ButtonClick() => Play(nameof(ButtonClick));
    public static void UpgradeClick() => Play(nameof(UpgradeClick));
    public static void Launch() => Play(nameof(Launch));
    public static void PerfectLaunch() => Play(nameof(PerfectLaunch));
    public static void StartJet() => Play(nameof(StartJet));
    public static void Explosion() => Play(nameof(Explosion));
    public static void FallHit() => Play(nameof(FallHit));
    public static void CollectHardCurrency() => Play(nameof(CollectHardCurrency));
    public static void CollectSoftHardCurrency() => Play(nameof(CollectSoftHardCurrency));
    public static void CollectChest() => Play(nameof(CollectChest));
    public static void RecordAppear() => Play(nameof(RecordAppear));
    public static void ResultAppear() => Play(nameof(ResultAppear));

    private static void Play(string soundName)
    {
        MasterAudio.PlaySoundAndForget(soundName);
    }
}
