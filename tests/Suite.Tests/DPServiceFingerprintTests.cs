using Melreno.PS;
using Xunit;

namespace Suite.Tests
{
    public class DPServiceFingerprintTests
    {
        [Fact]
        public void FingerprintOfThisMachineValidatesAndAChangedSourceOnlyInLenientMode()
        {
            FingerprintManager manager = new FingerprintManager();
            string infos = manager.GetInfos();
            // Fingerprints from source "2" and "1" must both validate against this machine's
            // infos.
            string fingerprint = manager.GetFingerprint("2");
            Assert.NotEqual(string.Empty, manager.ValidateFingerprint(fingerprint, true, infos));
            Assert.NotEqual(string.Empty, manager.ValidateFingerprint(manager.GetFingerprint("1"), true, infos));

            string[] parts = fingerprint.Split('-');
            // A value sure to differ from the current first group.
            parts[0] = parts[0] == "00000000" ? "11111111" : "00000000";
            string oneChanged = string.Join("-", parts);
            // Empty means refused: with true, one changed group is refused; with false, it still
            // passes.
            Assert.Equal(string.Empty, manager.ValidateFingerprint(oneChanged, true, infos));
            Assert.NotEqual(string.Empty, manager.ValidateFingerprint(oneChanged, false, infos));
            Assert.Equal(string.Empty, manager.ValidateFingerprint("00000000-00000000-00000000-00000000", false, infos));
        }
    }
}
