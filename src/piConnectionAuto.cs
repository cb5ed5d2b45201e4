/*
 * A TCP/IP connection that adds nothing to piConnectionTCPIP.
 */
namespace bralaVo
{
    public class piConnectionAuto : piConnectionTCPIP
    {
        public piConnectionAuto()
        {
            return;
        }
    }

        

}
