/*
 * Load state of a resource; NotLoaded is zero and so the default.
 */
namespace Sylenor
{
    public enum LoadStatus
    {
        NotLoaded = 0,
        Loaded,
        Error
    }
}
