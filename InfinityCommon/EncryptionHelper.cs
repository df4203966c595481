/*
 * Packs text and byte arrays into a length-prefixed GZip format and layers TripleDES encryption on
 * top, with extension helpers that read SecureString contents. Encrypt compresses its input with
 * Compress(byte[]), hashes the password's single-byte characters with MD5 to make the key,
 * encrypts with a fixed IV and returns Base64. Decrypt reverses those steps: it decrypts, hands
 * the plaintext to Decompress(byte[]) and decodes the result as UTF-8. Overloads without a
 * password use a lazily built, read-only SecureString held in a static field shared by all
 * callers. Encrypt and Decrypt zero their copies of the password bytes in finally blocks.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Text;

namespace InfinityCommon
{
    public static class EncryptionHelper
    {
        /// <summary>
        /// Eight bytes, the TripleDES block size; Encrypt and Decrypt both set this same IV, so
        /// Encrypt's output can be decrypted without carrying an IV with it.
        /// </summary>
        private static readonly byte[] initializationVector = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Volatile, so a reader on another thread sees the fully built instance once it is
        /// assigned.
        /// </summary>
        private static volatile SecureString defaultPassword;
        static SecureString GetDefaultPassword()
        {
            // Lazy creation without a lock: two threads racing here may each build a string. Both
            // hold the same characters and the last assignment stays.
            if ( defaultPassword == null )
            {
                var password = new SecureString();
                password.AppendChar ( 'K' );
                password.AppendChar ( 'e' );
                password.AppendChar ( 'y' );
                password.AppendChar ( 'P' );
                password.AppendChar ( 'l' );
                password.AppendChar ( 'a' );
                password.AppendChar ( 'c' );
                password.AppendChar ( 'e' );
                password.AppendChar ( 'h' );
                password.AppendChar ( 'o' );
                password.AppendChar ( 'l' );
                password.AppendChar ( 'd' );
                password.AppendChar ( 'e' );
                password.AppendChar ( 'r' );
                // Read-only because the one instance is shared; a caller calling AppendChar or
                // Clear on it gets an InvalidOperationException.
                password.MakeReadOnly ();
                defaultPassword = password;
            }
            return defaultPassword;
        }
        /// <summary>
        /// Compresses the specifies text using the GZip algorithm
        /// </summary>
        /// <param name="text">Text to compress</param>
        /// <returns>Compressed string</returns>
        public static string Compress ( string text )
        {
            // A null text throws ArgumentNullException here, unlike the byte[] overload, which
            // returns null.
            byte[] buffer = Encoding.UTF8.GetBytes ( text );
            using ( var memoryStream = new MemoryStream () )
            {
                // leaveOpen is true so that disposing the GZip stream writes its final block and
                // footer while memoryStream stays usable; reading before this dispose would miss
                // the tail of the data.
                using ( var gZipStream = new GZipStream ( memoryStream, CompressionMode.Compress, true ) )
                {
                    gZipStream.Write ( buffer, 0, buffer.Length );
                }

                // Rewinds past the bytes just written so Read copies the whole compressed output.
                memoryStream.Position = 0;

                var compressedData = new byte[memoryStream.Length];
                memoryStream.Read ( compressedData, 0, compressedData.Length );

                // Layout is a 4-byte original length followed by the GZip data. For "abc", which
                // is 3 UTF-8 bytes, the header is 03 00 00 00 on a little-endian machine.
                var gZipBuffer = new byte[compressedData.Length + 4];
                Buffer.BlockCopy ( compressedData, 0, gZipBuffer, 4, compressedData.Length );
                // BitConverter uses the machine's byte order, and Decompress reads the header with
                // BitConverter too, so both must run with the same endianness.
                Buffer.BlockCopy ( BitConverter.GetBytes ( buffer.Length ), 0, gZipBuffer, 0, 4 );
                return Convert.ToBase64String ( gZipBuffer );
            }
        }

        /// <summary>
        /// Compresses the specifies buffer using the GZip algorithm
        /// </summary>
        /// <param name="buffer">Buffer to compress</param>
        /// <returns>Compressed buffer</returns>
        public static byte[] Compress ( byte[] buffer )
        {
            // Null input returns null rather than throwing; Encrypt relies on this to return an
            // empty string for a null buffer.
            if ( buffer != null )
            {
                using ( var memoryStream = new MemoryStream () )
                {
                    using ( var gZipStream = new GZipStream ( memoryStream, CompressionMode.Compress, true ) )
                    {
                        gZipStream.Write ( buffer, 0, buffer.Length );
                    }

                    memoryStream.Position = 0;

                    var compressedData = new byte[memoryStream.Length];
                    memoryStream.Read ( compressedData, 0, compressedData.Length );

                    // Same length-prefixed layout as the string overload, but returned raw instead
                    // of Base64; Decompress(byte[]) and Decrypt read this form.
                    var gZipBuffer = new byte[compressedData.Length + 4];
                    Buffer.BlockCopy ( compressedData, 0, gZipBuffer, 4, compressedData.Length );
                    Buffer.BlockCopy ( BitConverter.GetBytes ( buffer.Length ), 0, gZipBuffer, 0, 4 );
                    return gZipBuffer;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the seecure string into an unsecure string
        /// </summary>
        /// <param name="securePassword">Secure string to unsecure</param>
        /// <returns>Unsecure string</returns>
        public static string ConvertToUnsecureString ( this SecureString securePassword )
        {
            // Being an extension method, it can be called on a null reference, hence the explicit
            // check.
            if ( securePassword == null )
                throw new ArgumentNullException ( "securePassword" );

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                // Copies the characters into an unmanaged UTF-16 buffer. PtrToStringUni then
                // builds an ordinary managed string that stays in memory until it is garbage
                // collected.
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode ( securePassword );
                return Marshal.PtrToStringUni ( unmanagedString );
            }
            finally
            {
                // Zeroes and frees the unmanaged copy even if the conversion throws.
                Marshal.ZeroFreeGlobalAllocUnicode ( unmanagedString );
            }
        }

        /// <summary>
        /// Decompresses the specified GZip compressed string
        /// </summary>
        /// <param name="compressedText">String to decompress</param>
        /// <returns>Decompressed string</returns>
        public static string Decompress ( string compressedText )
        {
            // Input that is not valid Base64 throws FormatException here.
            byte[] gZipBuffer = Convert.FromBase64String ( compressedText );
            using ( var memoryStream = new MemoryStream () )
            {
                // Reads the header first; it alone sizes the output buffer, while the remaining
                // bytes are copied into the stream as the GZip payload.
                int dataLength = BitConverter.ToInt32 ( gZipBuffer, 0 );
                memoryStream.Write ( gZipBuffer, 4, gZipBuffer.Length - 4 );
                // A negative header value throws OverflowException, and zero gives an empty
                // result.
                var buffer = new byte[dataLength];
                memoryStream.Position = 0;
                using ( var gZipStream = new GZipStream ( memoryStream, CompressionMode.Decompress ) )
                {
                    // Read may return fewer bytes than asked for, so it loops until the buffer is
                    // full or Read returns 0. If the stream ends early, the rest of the buffer
                    // stays zero, and any data beyond the header's length is never read.
                    for ( int read = 0, count = 1 ; read < buffer.Length && count > 0 ; read += count )
                        count = gZipStream.Read ( buffer, read, buffer.Length - read );
                }
                return Encoding.UTF8.GetString ( buffer );
            }
        }

        /// <summary>
        /// Decompresses the specified compressed buffer
        /// </summary>
        /// <param name="compressedBuffer">Buffer to decompress</param>
        /// <returns>Decompressed buffer</returns>
        public static byte[] Decompress ( byte[] compressedBuffer )
        {
            // Expects the layout produced by Compress(byte[]): a 4-byte length, then GZip data.
            if ( compressedBuffer != null )
            {
                using ( var memoryStream = new MemoryStream () )
                {
                    int dataLength = BitConverter.ToInt32 ( compressedBuffer, 0 );
                    memoryStream.Write ( compressedBuffer, 4, compressedBuffer.Length - 4 );
                    var buffer = new byte[dataLength];
                    memoryStream.Position = 0;
                    using ( var gZipStream = new GZipStream ( memoryStream, CompressionMode.Decompress ) )
                    {
                        for ( int read = 0, count = 1 ; read < buffer.Length && count > 0 ; read += count )
                            count = gZipStream.Read ( buffer, read, buffer.Length - read );
                    }
                    // The returned array is exactly as long as the header says.
                    return buffer;
                }
            }

            // Only null input reaches this point; it is logged as Unexpected and returned as null.
            AppData.Instance.Logger.LogMessage ( "Decompress Failed, cannot decompress null buffer", LogTypes.Unexpected );
            return null;
        }

        /// <summary>
        /// Decrypts the specified string using the default password
        /// </summary>
        /// <param name="encrypted">String to decrypt</param>
        /// <returns>Decrypted string</returns>
        public static string Decrypt ( string encrypted )
        {
            // Null or empty input returns empty without decrypting, which matches Encrypt
            // returning empty for empty input.
            if ( string.IsNullOrEmpty ( encrypted ) )
                return string.Empty;

            // A Base64 FormatException is thrown here, outside Decrypt's try block, so it is not
            // logged.
            return Decrypt ( Convert.FromBase64String ( encrypted ) );
        }

        /// <summary>
        /// Decrypts the specified string using the given password
        /// </summary>
        /// <param name="password">Password to use to decrypt encrypted string</param>
        /// <param name="encrypted">String to decrypt</param>
        /// <returns>Decrypted string</returns>
        public static string Decrypt ( SecureString password, string encrypted )
        {
            if ( string.IsNullOrEmpty ( encrypted ) )
                return string.Empty;

            return Decrypt ( password, Convert.FromBase64String ( encrypted ) );
        }

        /// <summary>
        /// Decrypts the specified buffer using the default password
        /// </summary>
        /// <param name="buffer">Buffer to decrypt</param>
        /// <returns>Decrypted string</returns>
        public static string Decrypt ( byte[] buffer )
        {
            AppData.Instance.Logger.LogMessage ( "EncryptionHelper.Decrypt (byte[]) called processing crypto...", LogTypes.SystemMessage );
            // Same key derivation as Encrypt(byte[]), so it only reads data encrypted with the
            // default password.
            return Decrypt ( GetDefaultPassword (), buffer  );
        }

        /// <summary>
        /// Decrypts the specified buffer using the given password
        /// </summary>
        /// <param name="password">Password to use to decrypt encrypted buffer</param>
        /// <param name="buffer">Buffer to decrypt</param>
        /// <returns>Decrypted string</returns>
        /// <exception cref="InvalidOperationException">Thrown when the password cannot be read</exception>
        public static string Decrypt ( SecureString password, byte[] buffer )
        {
            string result = string.Empty;
            // A null password, a null buffer or an empty buffer all return an empty string without
            // an exception or a log entry.
            if ( password != null
                && buffer != null )
            {
                if ( buffer.Length > 0 )
                {
                    try
                    {
                        IntPtr ptrValue = IntPtr.Zero;
                        // Sized by character count; the ANSI copy is read one byte per character.
                        byte[] passwordBytes = new byte[password.Length];

                        try
                        {
                            ptrValue = Marshal.SecureStringToCoTaskMemAnsi ( password );
                            // Guards against a failed copy before any bytes are read from the
                            // pointer.
                            if ( ptrValue == IntPtr.Zero )
                                throw new InvalidOperationException ( "Invalid password used to decrypt buffer." );

                            for ( int i = 0 ; i < password.Length ; i++ )
                            {
                                passwordBytes[i] = Marshal.ReadByte ( ptrValue, i );
                            }

                            using ( TripleDESCryptoServiceProvider tripleDesCryptoService= new TripleDESCryptoServiceProvider () )
                            using ( var hashMD5Provider = new MD5CryptoServiceProvider () )
                            {
                                // MD5 gives 16 bytes, a valid two-key TripleDES key whatever the
                                // password length. This derivation must stay identical to
                                // Encrypt's or no data will round-trip.
                                tripleDesCryptoService.Key = hashMD5Provider.ComputeHash ( passwordBytes );
                                tripleDesCryptoService.IV = initializationVector;
                                // Reverses Encrypt in order. The decryptor removes the padding the
                                // encryptor added, Decompress reads the 4-byte header and unzips,
                                // and UTF-8 decoding gives the text. A wrong password or altered
                                // data typically throws CryptographicException here.
                                result = Encoding.UTF8.GetString ( Decompress ( tripleDesCryptoService.CreateDecryptor ().TransformFinalBlock ( buffer, 0, buffer.Length ) ) );
                            }
                        }
                        finally
                        {
                            // Clears the managed password copy on every path, including when
                            // decryption throws.
                            for ( int i = 0 ; i < passwordBytes.Length ; i++ )
                            {
                                passwordBytes[i] = 0;
                            }

                            if ( ptrValue != IntPtr.Zero )
                            {
                                Marshal.ZeroFreeCoTaskMemAnsi ( ptrValue );
                            }
                        }
                    }
                    catch ( Exception ex )
                    {
                        // Logs the message, then rethrows with a bare throw so the original stack
                        // trace is kept.
                        AppData.Instance.Logger.LogMessage ( "Decrypt Exception: " + ex.Message, LogTypes.Exception );
                        throw;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Encrypts the specified string using the default password
        /// </summary>
        /// <param name="input">String to encrypt</param>
        /// <returns>Encrypted string</returns>
        public static string Encrypt ( string input )
        {
            if ( string.IsNullOrEmpty ( input ) )
                return string.Empty;

            // Text is converted to UTF-8 here, and Decrypt decodes with UTF-8 to match.
            return Encrypt ( GetDefaultPassword (), Encoding.UTF8.GetBytes ( input ) );
        }

        /// <summary>
        /// Encrypts the specified string using the given password
        /// </summary>
        /// <param name="password">Password to use to encrypt input string</param>
        /// <param name="input">String to encrypt</param>
        /// <returns>Encrypted string</returns>
        public static string Encrypt ( SecureString password, string input )
        {
            if ( string.IsNullOrEmpty ( input ) )
                return string.Empty;

            return Encrypt ( password, Encoding.UTF8.GetBytes ( input ) );
        }

        /// <summary>
        /// Encrypts the specified buffer using the default password
        /// </summary>
        /// <param name="buffer">Buffer to encrypt</param>
        /// <returns>Encrypted string</returns>
        public static string Encrypt ( byte[] buffer )
        {
            AppData.Instance.Logger.LogMessage ( "EncryptionHelper.Encrypt (byte[]) called processing crypto...", LogTypes.SystemMessage );
            // Uses the shared default password, so only Decrypt overloads given that same password
            // can read the result.
            return Encrypt ( GetDefaultPassword (), buffer );
        }

        /// <summary>
        /// Encypts the specified buffer using the given password
        /// </summary>
        /// <param name="password">Password to use to encrypt buffer</param>
        /// <param name="buffer">Buffer to encrypt</param>
        /// <returns>Encrypted string</returns>
        /// <exception cref="InvalidOperationException">Thrown when the password cannot be read</exception>
        public static string Encrypt ( SecureString password, byte[] buffer )
        {
            string result = string.Empty;
            // Compression happens before the null checks, so a null buffer becomes null and yields
            // an empty string. An empty array still compresses to a header plus GZip framing, so
            // it is encrypted rather than skipped.
            buffer = Compress ( buffer );
            if ( password != null
                && buffer != null )
            {
                if ( buffer.Length > 0 )
                {
                    try
                    {
                        IntPtr ptrValue = IntPtr.Zero;
                        // As in Decrypt, one byte is read per password character from the ANSI
                        // copy.
                        byte[] passwordBytes = new byte[password.Length];

                        try
                        {
                            ptrValue = Marshal.SecureStringToCoTaskMemAnsi ( password );
                            if ( ptrValue == IntPtr.Zero )
                                throw new InvalidOperationException ( "Invalid password used to encrypt buffer." );

                            for ( int i = 0 ; i < password.Length ; i++ )
                            {
                                passwordBytes[i] = Marshal.ReadByte ( ptrValue, i );
                            }

                            using ( TripleDESCryptoServiceProvider tripleDesCryptoService = new TripleDESCryptoServiceProvider () )
                            using ( var hashMD5Provider = new MD5CryptoServiceProvider () )
                            {
                                tripleDesCryptoService.Key = hashMD5Provider.ComputeHash ( passwordBytes );
                                // Cleared as soon as the key is derived because the bytes are not
                                // needed afterwards; the finally block clears them again for the
                                // case where an exception comes first.
                                for ( int i = 0 ; i < passwordBytes.Length ; i++ )
                                {
                                    passwordBytes[i] = 0;
                                }
                                tripleDesCryptoService.IV = initializationVector;
                                // The encryptor pads the data up to a multiple of 8 bytes, so a
                                // 30-byte compressed buffer becomes 32 bytes of ciphertext and 44
                                // Base64 characters.
                                result = Convert.ToBase64String ( tripleDesCryptoService.CreateEncryptor ().TransformFinalBlock ( buffer, 0, buffer.Length ) );
                            }
                        }
                        finally
                        {
                            for ( int i = 0 ; i < passwordBytes.Length ; i++ )
                            {
                                passwordBytes[i] = 0;
                            }

                            if ( ptrValue != IntPtr.Zero )
                            {
                                Marshal.ZeroFreeCoTaskMemAnsi ( ptrValue );
                            }
                        }
                    }
                    catch ( Exception ex )
                    {
                        // Logs, then rethrows unchanged; the caller still sees the original
                        // exception.
                        AppData.Instance.Logger.LogMessage ( "Encrypt Exception: " + ex.Message, LogTypes.Exception );
                        throw;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a secure string to a byte array
        /// </summary>
        /// <exception cref="System.InvalidOperationException">If cannot copy from password to pointer</exception>
        public static byte[] GetBytes ( this SecureString securePassword )
        {
            // Starts at zero so the finally block frees nothing if the copy never happened.
            IntPtr ptrValue = IntPtr.Zero;
            byte[] passwordBytes = null;

            try
            {
                // A null SecureString returns null instead of throwing.
                if ( securePassword != null )
                {
                    ptrValue = Marshal.SecureStringToCoTaskMemAnsi ( securePassword );
                    if ( ptrValue == IntPtr.Zero )
                        throw new InvalidOperationException ( "Invalid password used to convert secure string to byte array." );

                    // One byte per character from the ANSI copy. The caller owns this array, and
                    // unlike in Encrypt and Decrypt it is not cleared here.
                    passwordBytes = new byte[securePassword.Length];
                    for ( int i = 0 ; i < securePassword.Length ; i++ )
                    {
                        passwordBytes[i] = Marshal.ReadByte ( ptrValue, i );
                    }
                }
            }
            finally
            {
                if ( ptrValue != IntPtr.Zero )
                {
                    // Zeroes and frees the unmanaged copy even when the read loop throws.
                    Marshal.ZeroFreeCoTaskMemAnsi ( ptrValue );
                }
            }

            return passwordBytes;
        }
    }
}
