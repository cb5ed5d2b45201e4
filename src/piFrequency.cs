/*
 * Six fixed labels from "1 Hz" to "500 Hz"; getAllNames builds a new array in ascending order on
 * every call, so a caller changing its copy leaves the constants and later calls untouched.
 */
namespace bralaVo
{
    /// <summary>
    /// The frequency names that frequencyConverter offers for the millisecond properties.
    /// </summary>
    public class piFrequency
    {
        public const string FREQUENCY_1HZ = "1 Hz";
        public const string FREQUENCY_10HZ = "10 Hz";
        public const string FREQUENCY_25HZ = "25 Hz";
        public const string FREQUENCY_50HZ = "50 Hz";
        public const string FREQUENCY_250HZ = "250 Hz";
        public const string FREQUENCY_500HZ = "500 Hz";

        public static string[] getAllNames()
        {
            return new string[] { FREQUENCY_1HZ, FREQUENCY_10HZ, FREQUENCY_25HZ, FREQUENCY_50HZ, FREQUENCY_250HZ, FREQUENCY_500HZ };
        }
    }
}
