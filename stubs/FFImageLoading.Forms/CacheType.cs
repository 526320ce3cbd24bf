// Stand-in for the FFImageLoading.Forms package, which no registry serves here: only the members this app calls.
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}
