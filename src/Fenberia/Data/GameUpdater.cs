namespace Fenberia.Data
{
    public class GameUpdater
    {
        public string LauncherId { get; set; }

        public string ServiceNetwork { get; set; }

        public string SelfUpdate { get; set; }
    }
}
