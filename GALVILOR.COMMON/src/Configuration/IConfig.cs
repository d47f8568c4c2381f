namespace GALVILOR.COMMON.Configuration
{
    /// <summary>
    /// Marks the settings classes that ConfigFactory builds from a configuration section.
    /// </summary>
    public interface IConfig
    {
    }
}
