namespace Fenberia.Data
{
    public class Game
    {
        public string GameId { get; set; }

        public string GameName { get; set; }

        public string ResourceId { get; set; }

        public ServiceRegion ServiceRegion { get; set; }

        public GameUpdater GameUpdater { get; set; }
    }
}
