namespace Fenberia.Data
{
    public enum ServiceNetworks
    {
        Live,
        QA,
    }
}
