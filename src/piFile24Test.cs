namespace bralaVo
{
    // the file test that piDevice.manageTests runs: doTest is set while its files are on the way
    // to the printer
    public class piFile24Test
    {
        private static piFile24Test _instance = new piFile24Test();

        public static piFile24Test instance()
        {
            return _instance;
        }

        private object lockDoTest = new object();
        private bool _doTest;

        public bool doTest
        {
            get
            {
                lock (lockDoTest)
                {
                    return _doTest;
                }
            }
            set
            {
                lock (lockDoTest)
                {
                    _doTest = value;
                }
            }
        }
    }
}
