using System.Security.Cryptography;
using Module.Utility.Shared;
using Xunit;

namespace NCheck.Tests
{
    // The stored-credential crypto of 004: EncryptionManager (settings user name and password) and the
    // password hashes the login and enrolment forms store.
    public class UtilityEncryptionTests
    {
        /// <summary>
        /// Any passphrase works; the round trip only needs the same one on both sides.
        /// </summary>
        private const string Passphrase = "ENCRYPTION_KEY_PLACEHOLDER";

        [Fact]
        public void EncryptedSettingDecryptsOnlyWithItsPassphrase()
        {
            // The ü checks that non-ASCII text survives the round trip.
            const string secret = "operator ü 1";
            string stored = EncryptionManager.Encrypt(secret, Passphrase);

            Assert.NotEqual(secret, stored);
            Assert.Equal(secret, EncryptionManager.Decrypt(stored, Passphrase));

            string wrong;
            // A wrong passphrase may throw CryptographicException or return other text; either
            // passes, as long as the secret is not recovered.
            try
            {
                wrong = EncryptionManager.Decrypt(stored, "another key");
            }
            catch (CryptographicException)
            {
                wrong = null;
            }

            Assert.NotEqual(secret, wrong);
        }

        [Fact]
        public void PasswordHashesMatchOnlyTheSamePassword()
        {
            Assert.NotEqual(Helper.GetEncodedPassword("secret"), Helper.GetEncodedPassword("Secret"));

            // MD5 of "abc" as lowercase hex.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncryptionManager.GetMd5Hash("abc"));
            // Verification ignores hex case, so the uppercase digest matches too.
            Assert.True(EncryptionManager.VerifyMd5Hash("abc", "900150983CD24FB0D6963F7D28E17F72"));
            Assert.False(EncryptionManager.VerifyMd5Hash("abd", "900150983cd24fb0d6963f7d28e17f72"));
        }
    }
}
