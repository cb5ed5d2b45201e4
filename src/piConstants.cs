namespace bralaVo
{
    // defaults of a new COM-port device
    public class piConstants
    {
        public const string COM1 = "COM1";
        public const int BAUD_9600 = 9600;
    }
}
