/*
 * Sets how detailed logging is; values count up from zero in declaration order.
 */
namespace GALVILOR.LOGGER
{
    public enum LoggerLevel
    {
        Verbose,
        Critical,
        Info,
        None
    }
}
