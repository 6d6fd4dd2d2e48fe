using System;
using SeriousBit.Licensing;

namespace DraneRa
{
    /// <summary>
    /// Lorsarix's licence: the registered user and key live in the registry. Without a key it is a
    /// trial, valid until the trial expires; with one it is valid when the licensing library
    /// accepts the key.
    /// </summary>
    public class LorsarixLicense : NorroVio.License
    {
        private LorsarixRAL _ral;
        private TrialLicense _TrialLicense;

        public LorsarixLicense(LorsarixRAL pRAL)
        {
            _ral = pRAL;
        }

        // The product's public key is not part of the project.
        protected override string PublicKey { get { return ""; } }
        protected override long[] BadKeys { get { return new long[0]; } }

        public override string RegisteredUser { get { return _ral.GetStringValue("Registered User", ""); } }
        public override string LicenseKey { get { return _ral.GetStringValue("License Key", ""); } }

        protected override TrialLicense AppTrialLicense
        {
            get { return _TrialLicense ?? (_TrialLicense = new TrialLicense()); }
        }

        public override bool IsTrial { get { return LicenseKey.Length == 0; } }
        public override bool IsExpired { get { return IsTrial && AppTrialLicense.ExpirationDate < DateTime.Now; } }
        public override bool IsValid { get { return IsTrial ? !IsExpired : SerialManager.IsValid(LicenseKey); } }

        public override void SetLicenseInfo(string pRegisteredUser, string pLicenseKey)
        {
            _ral.SetStringValue("Registered User", pRegisteredUser);
            _ral.SetStringValue("License Key", pLicenseKey);
        }
    }
}
