/*
 * Contract that returns heartbeat bytes and exposes a settable, parameterless OnError callback.
 */
namespace GALVILOR.COMMON
{
    public interface IHearbeatManager
    {
        OnErrorCallback OnError { get; set; }

        byte[] GetHeartbeat();
    }
}
