/*
 * Four collection types that take all their behaviour from piBaseXMLCollection and differ only in
 * the objectType text each returns: "item", "objectType", "origin" or "note". Browsable(false)
 * keeps that text out of a property grid.
 */
using System.ComponentModel;

namespace bralaVo
{
    /// <summary>
    /// The device's record collections that hold plain piBaseXML records.
    /// </summary>
    public class piItemCollection : piBaseXMLCollection
    {
        [Browsable(false)]
        public override string objectType { get { return "item"; } }
    }

    public class piObjectTypeCollection : piBaseXMLCollection
    {
        [Browsable(false)]
        public override string objectType { get { return "objectType"; } }
    }

    public class piOriginCollection : piBaseXMLCollection
    {
        [Browsable(false)]
        public override string objectType { get { return "origin"; } }
    }

    public class piNoteCollection : piBaseXMLCollection
    {
        [Browsable(false)]
        public override string objectType { get { return "note"; } }
    }
}
