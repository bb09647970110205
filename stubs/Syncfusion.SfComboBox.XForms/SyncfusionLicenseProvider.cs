// Stand-in for Syncfusion.Licensing: keeps the key it is given and unlocks nothing.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static string _licenseKey;

        public static void RegisterLicense(string licenseKey) => _licenseKey = licenseKey;
    }
}
