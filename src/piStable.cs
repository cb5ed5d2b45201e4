/*
 * String choices for the stable count, returned by getAllNames in the order shown. Each call makes
 * a new array, so a caller can change it without affecting the next call.
 */
namespace bralaVo
{
    /// <summary>
    /// The stable counts that stableCountConverter offers for Stable Count.
    /// </summary>
    public class piStable
    {
        public const string STABLE_0 = "0";
        public const string STABLE_1 = "1";
        public const string STABLE_2 = "2";
        public const string STABLE_3 = "3";
        public const string STABLE_5 = "5";
        public const string STABLE_8 = "8";
        public const string STABLE_13 = "13";

        public static string[] getAllNames()
        {
            return new string[] { STABLE_0, STABLE_1, STABLE_2, STABLE_3, STABLE_5, STABLE_8, STABLE_13 };
        }
    }
}
