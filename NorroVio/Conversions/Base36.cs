namespace NorroVio.Conversions
{
    /// <summary>
    /// Single base-36 digits: 0-9 then A-Z for 0..35.
    /// </summary>
    public static class Base36
    {
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public static byte Base36DigitToNumber(char pDigit)
        {
            // Lower case is accepted: 'z' gives 35.
            int iValue = Digits.IndexOf(char.ToUpperInvariant(pDigit));
            if (iValue < 0)
            {
                throw new System.ArgumentOutOfRangeException("pDigit", pDigit, "Not a base-36 digit");
            }
            return (byte)iValue;
        }

        public static char NumberToBase36Digit(byte pNumber)
        {
            // Numbers above 35 throw IndexOutOfRangeException.
            return Digits[pNumber];
        }
    }
}
