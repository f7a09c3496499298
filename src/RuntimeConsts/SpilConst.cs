namespace RuntimeConsts
{
    /// <summary>
    /// Names of the tracking events sent to the SDK.
    /// </summary>
    public static class SpilConst
    {
        public const string PreloaderComplete = "preloaderComplete";
    }
}
