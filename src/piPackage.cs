namespace bralaVo
{
    /// <summary>
    /// What comes back from handing on a data source's file: its accept result (a
    /// piDataSource.acceptResultType), an error, how to journal it, and any output to send back.
    /// </summary>
    public class piPackage
    {
        public string id = "";
        public string error = "";
        public int journalAction = (int)piDataSource.journalActionType.none;
        public int generalResult = piDataSource.acceptResultType.ACCEPTED;
        public object output = null;
    }
}
