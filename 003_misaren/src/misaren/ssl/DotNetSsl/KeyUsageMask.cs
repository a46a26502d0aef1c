/*
 * Key usage flags, each a separate bit that can be OR-combined; KEY_USAGE_CRITICAL uses the high
 * bit 0x8000.
 */
namespace misaren.ssl.DotNetSsl
{
    public enum KeyUsageMask
    {
        KEY_USAGE_CRITICAL = 32768,
        DIGITAL_SIGNATURE = 1,
        NON_REPUDIATION = 2,
        KEY_ENCIPHERMENT = 4,
        DATA_ENCIPHERMENT = 8,
        KEY_AGREEMENT = 16,
        CERTIFICATE_SIGN = 32,
        CRL_SIGN = 64,
        ENCIPHER_ONLY = 128,
        DECIPHER_ONLY = 256,
    }
}
