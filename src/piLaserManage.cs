namespace bralaVo
{
    // placeholder: issue 8 fills this file
    public class piLaserManage { }
    public class laserModeTypeEditor : System.Drawing.Design.UITypeEditor { }
}
