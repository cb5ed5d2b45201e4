/*
 * Restricts a string property to the three screen sizes from piEnvironment.getAllImageSizes, shown
 * as an exclusive drop-down in a property grid. ConvertFrom returns a known size string unchanged
 * and passes anything else to the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace bralaVo {
    public class screenSizeConverter : TypeConverter {

        // Overrides the GetStandardValuesSupported method of TypeConverter.
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }

        //----------
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
            // Exclusive, so the grid accepts only the listed sizes.
            return true;
        }

        //--------------
        // Overrides the GetStandardValues method of TypeConverter.
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {

            return new TypeConverter.StandardValuesCollection(
                piEnvironment.getAllImageSizes()
            );
        }

        //-------------
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(string)) 
                return true;
            
            return base.CanConvertFrom(context, sourceType);
        }

        //------------
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            if (value is string) {

                switch (value as string) {
                    // Returning the constant rather than value gives the same text; matching is
                    // exact, so "240x400" without spaces is rejected.
                    case piEnvironment.SCREEN_SIZE_240_400: return piEnvironment.SCREEN_SIZE_240_400;
                    case piEnvironment.SCREEN_SIZE_320_533: return piEnvironment.SCREEN_SIZE_320_533;
                    case piEnvironment.SCREEN_SIZE_480_800: return piEnvironment.SCREEN_SIZE_480_800;
                    default: break;
                }
            }
            // The base TypeConverter throws NotSupportedException for strings it cannot convert.
            return base.ConvertFrom(context, culture, value);
        }
    }

}
