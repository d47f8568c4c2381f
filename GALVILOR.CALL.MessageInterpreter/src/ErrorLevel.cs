/*
 * Gives errors one of two severity levels, numbered from one rather than zero.
 */
namespace GALVILOR.CALL.MessageInterpreter
{
    /// <summary>
    /// Defines two levels of error messages
    /// RJCT - typically indicates wrong input
    /// FATL - only used when Call Agent is unable to recover in a timely manner
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>
        /// Starting at 1 leaves the default value 0 without a name; FATL then takes 2.
        /// </summary>
        RJCT = 1,
        FATL,
    }
}
