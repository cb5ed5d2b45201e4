namespace bralaVo
{
    // placeholder: issue 8 fills this file
    public class piKeyboardWedge { }
    public class keyboardWedgeTypeEditor : System.Drawing.Design.UITypeEditor { }
}
