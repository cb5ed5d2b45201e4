using System;

namespace bralaVo
{
    public class piValidate
    {
        /// <summary>
        /// The whole number in text, or -1 when text is not one.
        /// </summary>
        public static int getInteger(string text)
        {
            int n;
            if (int.TryParse(text, out n))
                return n;

            return -1;
        }
    }
}
