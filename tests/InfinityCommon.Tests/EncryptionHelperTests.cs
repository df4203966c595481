/*
 * Round-trips data through EncryptionHelper's password encryption and its compression, in both
 * directions, with the empty and null edge cases.
 */
using System;
using System.Text;
using Xunit;

namespace InfinityCommon.Tests
{
    public class EncryptionHelperTests
    {
        [Fact]
        public void EncryptedTextComesBackOnlyWithTheSamePassword()
        {
            var encrypted = EncryptionHelper.Encrypt(TestSetup.Password("secret"), "UserEncryptionEnabled");

            Assert.NotEqual("UserEncryptionEnabled", encrypted);
            Assert.Equal("UserEncryptionEnabled", EncryptionHelper.Decrypt(TestSetup.Password("secret"), encrypted));
            // A wrong password must throw rather than return garbled text; any exception type
            // passes.
            Assert.ThrowsAny<Exception>(() => EncryptionHelper.Decrypt(TestSetup.Password("guess"), encrypted));
            // Empty input decrypts to an empty string instead of failing.
            Assert.Equal(string.Empty, EncryptionHelper.Decrypt(TestSetup.Password("secret"), string.Empty));
        }

        [Fact]
        public void CompressedDataDecompressesToTheOriginal()
        {
            var text = new string('a', 500) + " é";
            var compressed = EncryptionHelper.Compress(text);
            var bytes = Encoding.UTF8.GetBytes(text);

            // The 500 repeated letters must shrink, and the trailing "é" carries a two-byte UTF-8
            // character through the round trip.
            Assert.True(compressed.Length < text.Length);
            Assert.Equal(text, EncryptionHelper.Decompress(compressed));
            Assert.Equal(bytes, EncryptionHelper.Decompress(EncryptionHelper.Compress(bytes)));
            var random = new Random(7);
            var large = new byte[200000];
            random.NextBytes(large);
            // Seed 7 gives the same 200,000 random bytes on every run; such data barely compresses
            // yet must still come back intact.
            Assert.Equal(large, EncryptionHelper.Decompress(EncryptionHelper.Compress(large)));
            var longText = Convert.ToBase64String(large);
            Assert.Equal(longText, EncryptionHelper.Decompress(EncryptionHelper.Compress(longText)));
            Assert.Null(EncryptionHelper.Compress((byte[])null));
            Assert.Null(EncryptionHelper.Decompress((byte[])null));
        }
    }
}
