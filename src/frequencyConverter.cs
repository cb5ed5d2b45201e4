using System;
using System.ComponentModel;
using System.Globalization;

namespace bralaVo {
    /// <summary>
    /// Gives frequency properties a fixed drop-down of piFrequency names, shown in the grid as
    /// strings.
    /// </summary>
    public class frequencyConverter : TypeConverter {

        // Overrides the GetStandardValuesSupported method of TypeConverter.
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }

        //----------
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
            // Exclusive: the user can only choose from the list.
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

                // Each accepted name is returned as a string, although the properties using this
                // converter are ints, so turning the name into milliseconds must happen elsewhere.
                switch (value as string) {
                    case piFrequency.FREQUENCY_1HZ:     return piFrequency.FREQUENCY_1HZ;
                    case piFrequency.FREQUENCY_10HZ:    return piFrequency.FREQUENCY_10HZ;
                    case piFrequency.FREQUENCY_25HZ:    return piFrequency.FREQUENCY_25HZ;
                    case piFrequency.FREQUENCY_50HZ:    return piFrequency.FREQUENCY_50HZ;
                    case piFrequency.FREQUENCY_250HZ:   return piFrequency.FREQUENCY_250HZ;
                    case piFrequency.FREQUENCY_500HZ:   return piFrequency.FREQUENCY_500HZ;
                    default: break;
                }
            }

            // Unlisted text falls through to the base class, which throws.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
