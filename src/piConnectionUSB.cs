/*
 * A USB connection is a virtual serial port with nothing added.
 */
namespace bralaVo
{
    public class piConnectionUSB : piConnectionVirtualPort
    {
        public piConnectionUSB()
        {
            return;
        }
    }
}
