/*
 * An archive setting that is off; it passes false to piArchive, so type and Name are archiveOff.
 */
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace bralaVo
{
    public class piArchiveOff : piArchive
    {
        public piArchiveOff() : base(false)
        {
        }

        public override string ToString()
        {
            return "Off";
        }
    }
}
