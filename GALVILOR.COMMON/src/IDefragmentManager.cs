/*
 * Contract that takes byte packets through GetMessages and passes messages on through a settable
 * NetDataCallback.
 */
namespace GALVILOR.COMMON
{
    public interface IDefragmentManager
    {
        NetDataCallback DefragmentedDataReceiver { get; set; }

        void GetMessages(byte[] MsgPkt);
    }
}
