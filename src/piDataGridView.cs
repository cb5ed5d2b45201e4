/*
 * A DataGridView subclass that adds no behaviour of its own.
 */
using System.Windows.Forms;

namespace bralaVo
{
    public class piDataGridView : DataGridView
    {
        public piDataGridView()
        {
            return;
        }
    }
}
