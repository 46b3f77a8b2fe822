namespace Fenberia.Data
{
    public enum ServiceRegionType
    {
        Target,
        AuthTest,
        AuthLive,
        AuthGame,
    }
}
