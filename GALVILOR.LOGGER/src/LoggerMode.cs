/*
 * Chooses whether log entries are written asynchronously or synchronously.
 */
namespace GALVILOR.LOGGER
{
    public enum LoggerMode
    {
        /// <summary>
        /// Async is zero, so it is the enum's default value.
        /// </summary>
        Async,
        Sync
    }
}
