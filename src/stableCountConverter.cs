/*
 * Shows an int property as an exclusive drop-down of piStable names and converts the picked name
 * to its count. piEnvironment.stableCount uses it, so that property holds only 0, 1, 2, 3, 5, 8 or
 * 13 when set through the grid.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace bralaVo {
    public class stableCountConverter : TypeConverter {

        // Overrides the GetStandardValuesSupported method of TypeConverter.
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }

        //----------
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
            // Exclusive, so typed values outside the list are refused.
            return true;
        }

        //--------------
        // Overrides the GetStandardValues method of TypeConverter.
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            return new TypeConverter.StandardValuesCollection(piStable.getAllNames());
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
                    // Each name maps to one fixed count; STABLE_5 gives 5, and no name maps to 4,
                    // 6 or 7.
                    case piStable.STABLE_0:     return 0;
                    case piStable.STABLE_1:     return 1;
                    case piStable.STABLE_2:     return 2;
                    case piStable.STABLE_3:     return 3;
                    case piStable.STABLE_5:     return 5;
                    case piStable.STABLE_8:     return 8;
                    case piStable.STABLE_13:    return 13;

                    default: break;
                }
            }
            // Unmatched strings and other types go to the base converter, which throws
            // NotSupportedException.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
