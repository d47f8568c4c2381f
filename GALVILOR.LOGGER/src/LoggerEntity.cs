/*
 * Names which party a log entry concerns: a client or MSP.
 */
namespace GALVILOR.LOGGER
{
    public enum LoggerEntity
    {
        /// <summary>
        /// Client is zero, so it is the enum's default value.
        /// </summary>
        Client,
        MSP
    }
}
