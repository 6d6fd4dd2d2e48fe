// Stand-in for the SeriousBit.Licensing library (not served): a licence library that always
// refuses. No key is ever valid, so no key carries an expiration date or any info, and the trial
// is always expired.
using System;

namespace SeriousBit.Licensing
{
    public class SerialsManager : IDisposable
    {
        public string PublicKey { get; set; }
        public long[] BlackList { get; set; }

        public SerialsManager(string pDeveloperName, string pDeveloperKey)
        {
        }

        public bool IsValid(string pSerial)
        {
            return false;
        }

        public string GetInfo(string pSerial)
        {
            return "";
        }

        public DateTime GetExpirationDate(string pSerial)
        {
            return DateTime.MinValue;
        }

        public void Dispose()
        {
        }
    }

    public class TrialLicense : IDisposable
    {
        public DateTime ExpirationDate
        {
            get { return DateTime.MinValue; }
        }

        public void Dispose()
        {
        }
    }
}
