using System.Linq;

namespace Fenberia.Data
{
    public static class ServiceRegions
    {
        public static readonly ServiceRegion NCW = new ServiceRegion
        {
            Name = "NCW",
            RegistryRoot = "NCW",
            RegionType = ServiceRegionType.Target,
        };

        private static readonly ServiceRegion[] _Regions = { NCW };

        /// <summary>
        /// Returns the listed region of that name, or null.
        /// </summary>
        public static ServiceRegion FindByName(string name)
        {
            return _Regions.FirstOrDefault(region => region.Name == name);
        }
    }
}
