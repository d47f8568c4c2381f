/*
 * Classifies a logged event as interactive, broadcast, exception or general.
 */
namespace GALVILOR.LOGGER
{
    public enum LoggerType
    {
        Interactive,
        Broadcast,
        Exception,
        General
    }
}
