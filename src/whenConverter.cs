/*
 * A type converter for piArchiveOn.when. It makes the property grid show a drop-down of
 * getAllWhens, Daily and Weekly, from which one value is picked.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace bralaVo
{
    public class whenConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Returning true marks the list as exclusive, so the grid offers only these values and
            // no free typing.
            return true;
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Pass back list of settimgs
            return new StandardValuesCollection(piArchive.getAllWhens());
        }
        /// <summary>
        /// Strings are accepted here; ConvertFrom defers to the base StringConverter, which keeps them.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Strings go through the base converter unchanged, and other source types get the base
            // StringConverter's answer.
            if (sourceType == typeof(string))
                return true;
            else
                return base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return base.ConvertFrom(context, culture, value);
        }
    }
}
