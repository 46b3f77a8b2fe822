namespace Fenberia.Data
{
    public class ServiceRegion
    {
        public string Name { get; set; }

        /// <summary>
        /// The key under HKEY_LOCAL_MACHINE\Software that holds the region's entries.
        /// </summary>
        public string RegistryRoot { get; set; }

        public ServiceRegionType RegionType { get; set; }
    }
}
