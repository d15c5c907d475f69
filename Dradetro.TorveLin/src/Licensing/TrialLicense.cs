using System;

namespace Dradetro.TorveLin.Licensing
{
    internal sealed class TrialLicense : PrireLinLicense
    {
        private static TimeSpan MaximumTrialDays = TimeSpan.FromDays(60);

        internal TrialLicense(string licenseKey, int productID, PrireLinPlatform platforms, Version version, int invoiceID, DateTime trialExpirationDate, long machineID)
            : base(licenseKey, productID, platforms, version, invoiceID, trialExpirationDate, machineID)
        {
        }

        public override string ToString()
        {
            // Days left are cast to int, so fractions are dropped toward zero: 2.9 days shows 2,
            // and half a day past expiry shows 0.
            return string.Format(Dradetro.TorveLin.Properties.Resources.TrialLicense_ExpirationDate, ExpirationDate.ToLongDateString(), (int)TimeRemaining.TotalDays);
        }

        /// <summary>Gets the date on which this trial period was issued.</summary>
        public DateTime DateGranted
        {
            get
            {
                // Assumes every trial lasts exactly MaximumTrialDays, so the grant date is always
                // 60 days before ExpirationDate.
                return ExpirationDate.Subtract(MaximumTrialDays);
            }
        }

        internal bool IsLicenseExpired
        {
            get
            {
                // Only negative once DateTime.Now has passed ExpirationDate; at the exact expiry
                // instant the trial is still not expired.
                return TimeRemaining.TotalSeconds < 0;
            }
        }

        /// <summary>Gets the amount of time that has passed since this trial was granted.</summary>
        public TimeSpan TimeElapsed
        {
            get
            {
                return DateTime.Now.Subtract(DateGranted);
            }
        }

        /// <summary>Gets the amount of time remaining before this trial expires.</summary>
        public TimeSpan TimeRemaining
        {
            get
            {
                return ExpirationDate.Subtract(DateTime.Now);
            }
        }
        
    }
}
