/*
 * Serves as the base for an application license built on a serial-number manager. Subclasses
 * supply the public key, the blacklisted keys, the registered user, the license key and the trial
 * license. The base reads expiry and packed option flags from the key. The manager is created
 * once, on first use, from the developer name and key plus the subclass's public key and
 * blacklist. Field 1 of the key's '|'-separated info holds five option flags as one base-36 digit,
 * which LicenseFlags5Bit unpacks and packs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeriousBit.Licensing;
using NorroVio.Conversions;

namespace NorroVio
{
    public class License : IDisposable
    {
        protected virtual string DevName { get { return "Example Developer"; } }
        protected virtual string DevKey { get { return "YOUR-DEVELOPER-KEY"; } }

        protected virtual string PublicKey { get { throw new NotImplementedException("Must implement PublicKey"); } }
        protected virtual long[] BadKeys { get { throw new NotImplementedException("Must implement BadKeys"); } }
        public virtual string RegisteredUser { get { throw new NotImplementedException("Must implement RegisteredUser"); } }
        public virtual string LicenseKey { get { throw new NotImplementedException("Must implement LicenseKey"); } }
        protected virtual TrialLicense AppTrialLicense { get { throw new NotImplementedException("Must implement AppTrialLicense"); } }
        public virtual string LicenseType { get { throw new NotImplementedException("Must implement LicenseType"); } }

        private SerialsManager _SerialManager = null;
        public SerialsManager SerialManager
        {
            get
            {
                // The manager is built on first use only, so PublicKey and BadKeys are read once
                // and later changes to them are not seen.
                if (_SerialManager == null)
                {
                    _SerialManager = new SerialsManager(DevName, DevKey);
                    _SerialManager.PublicKey = PublicKey;
                    _SerialManager.BlackList = BadKeys;
                }
                return _SerialManager;
            }
        }

        public virtual bool IsTrial { get { return true; } }
        public virtual bool IsValid { get { return true; } }
        public virtual bool IsExpired { get { return false; } }
        public virtual bool HasExpiration { get { return false; } }
        /// <summary>
        /// A trial license takes the trial's date; any other reads it from the license key.
        /// </summary>
        public virtual DateTime ExpirationDate { get { return IsTrial ? AppTrialLicense.ExpirationDate : SerialManager.GetExpirationDate(LicenseKey); } }

        public License()
        {
            // Forces the manager into being at construction, so a subclass without PublicKey or
            // BadKeys fails here. These virtual overrides run before the subclass constructor
            // body.
            SerialsManager d = this.SerialManager;
        }

        public virtual void SetLicenseInfo(String pRegisteredUser, string pLicenseKey)
        {
            throw new NotImplementedException("Must implement SetLicenseInfo()");
        }

        /// <summary>
        /// Returns a 5 flag bitmap code from info at index 1 of the license key
        /// </summary>
        public LicenseFlags5Bit Get5BitOptions()
        {
            string s = GetInfoAtIndex(1);
            // An empty field yields all options off.
            return ( s.Length > 0 ? new LicenseFlags5Bit(s[0]) : new LicenseFlags5Bit() );
        }

        public string GetInfoAtIndex(int pIndex)
        {
            string strRawInfo = SerialManager.GetInfo(LicenseKey);
            string[] aInfo = strRawInfo.Split('|');
            // A missing field gives an empty string instead of throwing.
            if (pIndex < aInfo.Length)
            {
                return aInfo[pIndex];
            }
            return "";
        }

        public void Dispose()
        {
            if (_SerialManager != null)
            {
                _SerialManager.Dispose();
            }
            // Reads AppTrialLicense, so a subclass must override it for Dispose to finish.
            if (AppTrialLicense != null)
            {
                AppTrialLicense.Dispose();
            }
        }
    }

    public class LicenseFlags5Bit
    {
        public bool bOption1 { get; set; }
        public bool bOption2 { get; set; }
        public bool bOption3 { get; set; }
        public bool bOption4 { get; set; }
        public bool bOption5 { get; set; }

        public bool bAnyOptionSelected { get { return bOption1 != false || bOption2 != false || bOption3 != false || bOption4 != false || bOption5 != false; } }

        public LicenseFlags5Bit()
        {
            bOption5 = bOption4 = bOption3 = bOption2 = bOption1 = false;
        }

        public LicenseFlags5Bit(char pBase36Raw)
        {
            // Bits 0–4 of the digit's value map to options 1–5; for example, 5 (binary 101) sets
            // options 1 and 3.
            byte b = Base36.Base36DigitToNumber(pBase36Raw);
            System.Collections.BitArray bits = new System.Collections.BitArray(new byte[] { b });
            bOption1 = bits.Get(0);
            bOption2 = bits.Get(1);
            bOption3 = bits.Get(2);
            bOption4 = bits.Get(3);
            bOption5 = bits.Get(4);
        }

        public char GetBase36()
        {
            // The reverse of the char constructor: options 1 and 3 pack into byte 5 before
            // conversion to a digit.
            System.Collections.BitArray bits = new System.Collections.BitArray(5);
            bits.Set(0, bOption1);
            bits.Set(1, bOption2);
            bits.Set(2, bOption3);
            bits.Set(3, bOption4);
            bits.Set(4, bOption5);
            Byte[] bt = new Byte[1];
            bits.CopyTo(bt, 0);
            return Base36.NumberToBase36Digit(bt[0]);
        }
    }
}
