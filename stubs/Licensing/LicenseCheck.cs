// Stand-in for the maker's licensing library: the licence check, which refuses every licence file.
namespace Licensing
{
    /// <summary>
    /// The maker's licence check is not part of this source, so no licence file can be
    /// validated: every check is refused and the program runs in its unlicensed mode.
    /// </summary>
    public static class LicenseCheck
    {
        /// <param name="reason">Why the licence was refused, for the user.</param>
        /// <returns>Always false.</returns>
        public static bool Validate(string licenseFile, out string reason)
        {
            if (licenseFile == null || licenseFile == "")
            {
                reason = "No license file is set.";
            }
            else
            {
                reason = "The license file '" + licenseFile + "' is not valid.";
            }
            return false;
        }
    }
}
