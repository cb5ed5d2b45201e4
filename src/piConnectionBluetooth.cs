/*
 * A Bluetooth connection is a virtual serial port with nothing added.
 */
namespace bralaVo
{
    public class piConnectionBluetooth : piConnectionVirtualPort
    {
        public piConnectionBluetooth()
        {
            return;
        }
    }
}
