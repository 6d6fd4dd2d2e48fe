using System;
using System.IO;

namespace NorroVio
{
    public static class Utils
    {
        /// <summary>
        /// The directory with exactly one trailing directory separator.
        /// </summary>
        public static string AddBS(string pDirectory)
        {
            return pDirectory.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Formats DateTime.MinValue (a date never set) as "-", and any other date as usual.
        /// </summary>
        public class DateTimeFormatterWithDashForMinValue : IFormatProvider, ICustomFormatter
        {
            public object GetFormat(Type pFormatType)
            {
                return typeof(ICustomFormatter) == pFormatType ? this : null;
            }

            public string Format(string pFormat, object pArg, IFormatProvider pFormatProvider)
            {
                if (pArg is DateTime && DateTime.MinValue == (DateTime)pArg)
                {
                    return "-";
                }
                return pArg is IFormattable ? ((IFormattable)pArg).ToString(pFormat, null) : Convert.ToString(pArg);
            }
        }
    }
}
