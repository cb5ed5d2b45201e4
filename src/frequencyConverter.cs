/*
 * Lets a property grid show an int property of milliseconds as a fixed drop-down of piFrequency
 * names. It also turns the picked name back into a period. GetStandardValues supplies the names,
 * exclusivity stops free typing, and ConvertFrom maps each name to 1000 divided by its hertz
 * value.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace bralaVo {
    public class frequencyConverter : TypeConverter {

        // Overrides the GetStandardValuesSupported method of TypeConverter.
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }

        //----------
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
            // Returning true makes the list exclusive, so the grid offers only the names and
            // rejects typed text that is not in the list.
            return true;
        }

        //--------------
        // Overrides the GetStandardValues method of TypeConverter.
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {

            return new TypeConverter.StandardValuesCollection(
                piFrequency.getAllNames()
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

                // Each accepted name is returned as its period in milliseconds, the properties' unit.
                switch (value as string) {
                    // Period in ms is 1000 / Hz: 25 Hz gives 40 and 250 Hz gives 4.
                    case piFrequency.FREQUENCY_1HZ:     return 1000;
                    case piFrequency.FREQUENCY_10HZ:    return 100;
                    case piFrequency.FREQUENCY_25HZ:    return 40;
                    case piFrequency.FREQUENCY_50HZ:    return 20;
                    case piFrequency.FREQUENCY_250HZ:   return 4;
                    case piFrequency.FREQUENCY_500HZ:   return 2;
                    default: break;
                }
            }

            // Unknown names and non-string values fall to the base converter, which throws
            // NotSupportedException.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
