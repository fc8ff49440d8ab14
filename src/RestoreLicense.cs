/*
 * Checks a serial number and license data against a license obtained through LicenseClient, and
 * registers both classes as Autofac single instances. CheckLicense reads a first-start date from
 * global settings, gets a license from the data, splits its ProductName into key, expiry and
 * optional limit, and compares the key with the formatted serial number. A null result means no
 * license or a mismatch.
 */
using System;
using Autofac;
using Oblatix.ManicTime.Shared.AppSettings;

internal class LicenseChecker : LicenseDataProvider
{
    private readonly LicenseClient licenseClient;
    private readonly GlobalAppSettings globalAppSettings;
    private readonly string storeKey = TextLookup.mpa(32876);

    public LicenseChecker(LicenseClient licenseClient, GlobalAppSettings globalAppSettings)
    {
        this.licenseClient = licenseClient;
        this.globalAppSettings = globalAppSettings;
    }

    public OptionSnapshot? CheckLicense(string serialNumber, string data)
    {
        DateOnly firstStart = globalAppSettings
            .GetSnapshot(null, NumberHelper.mpg(0) != 0)
            .Get<DateOnly>(TextLookup.mpa(35793));

        // A null license ends the check before any parsing.
        ManagedLicense license = licenseClient.kqv(storeKey, data);
        if (license == null)
        {
            return null;
        }

        LicenseRecord record = new LicenseRecord(license.ProductName);
        // The serial number is left-padded so that it can match the fixed-width key slice.
        string expectedKey = CodeFormatter.krw(serialNumber)
            .PadLeft(NumberHelper.mpg(24), (char)NumberHelper.mpg(25));
        if (record.Key != expectedKey)
        {
            return null;
        }

        // The first flag is true when the license expired before the recorded first-start date.
        return new OptionSnapshot(record.ExpiryDate < firstStart, record.ExpiryDate, record.Limit);
    }

    private class LicenseRecord
    {
        public string Key { get; }

        public DateOnly ExpiryDate { get; }

        public int? Limit { get; }

        /// <summary>
        /// Fields are read at fixed positions, so text shorter than a slice makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public LicenseRecord(string text)
        {
            Key = text.Substring(NumberHelper.mpg(0), NumberHelper.mpg(24));
            ExpiryDate = new DateOnly(NumberHelper.mpg(26), NumberHelper.mpg(3), NumberHelper.mpg(3))
                .AddDays(DecodeDays(text.Substring(NumberHelper.mpg(24), NumberHelper.mpg(24))));
            // The limit is read only when the text has one exact length, and is null otherwise.
            Limit = text.Length == NumberHelper.mpg(5)
                ? DecodeLimit(text.Substring(NumberHelper.mpg(27), NumberHelper.mpg(23)))
                : null;
        }

        /// <summary>
        /// Three encoded bytes are read as base-radix digits, most significant first: bytes a, b, c
        /// give a*radix*radix + b*radix + c.
        /// </summary>
        private static int DecodeDays(string text)
        {
            byte[] bytes = CodeTableEncoder.Encode(text);
            int radix = NumberHelper.mpg(1);
            return bytes[NumberHelper.mpg(0)] * radix * radix
                + bytes[NumberHelper.mpg(3)] * radix
                + bytes[NumberHelper.mpg(22)];
        }

        /// <summary>
        /// Uses the same scheme with four digits.
        /// </summary>
        private static int DecodeLimit(string text)
        {
            byte[] bytes = CodeTableEncoder.Encode(text);
            int radix = NumberHelper.mpg(1);
            return bytes[NumberHelper.mpg(0)] * radix * radix * radix
                + bytes[NumberHelper.mpg(3)] * radix * radix
                + bytes[NumberHelper.mpg(22)] * radix
                + bytes[NumberHelper.mpg(24)];
        }
    }
}

internal class ServiceRegistrationModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<LicenseClient>()
            .SingleInstance();

        // All resolutions of LicenseDataProvider share one LicenseChecker instance.
        builder.RegisterType<LicenseChecker>()
            .As<LicenseDataProvider>()
            .SingleInstance();
    }
}
