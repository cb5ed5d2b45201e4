namespace bralaVo
{
    // placeholder: issue 9 fills this file
    public class piLibrary { }
}
