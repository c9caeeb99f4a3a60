/*
 * Declares the contract for a GPS device that writes sentences and raises received-packet events.
 */
namespace SelnoRa.Device
{
    public interface IGpsDevice
    {
        event PacketDataDelegate PacketReceivedEvent;
        // Device status
        bool IsOpen { get; }
        bool Write(string aSentence);
        void Close();
    }
}
