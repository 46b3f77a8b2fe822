namespace Fenberia.Data.Enums
{
    /// <summary>
    /// Each value has its text under the resource key "NCUpdater" plus its number.
    /// </summary>
    public enum NCUpdaterError
    {
        Unknown = 0,
        NetworkError = 1,
        DiskFull = 2,
        PatchFailed = 3,
    }
}
