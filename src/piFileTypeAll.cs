/*
 <item>
    <type>all</type>
</item>

 
 */

using System.Windows.Forms;

namespace bralaVo {
    /// <summary>
    /// Inherits the no-op filter, so every file passes through.
    /// </summary>
    public class piFileTypeAll : piFileType {
        
    }
}
