using System.Windows.Forms;

namespace bralaVo
{
    // placeholder: issue 3 fills this file
    public class frmMain : Form { }
}
