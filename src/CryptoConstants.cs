namespace Sage.Messaging
{
  internal static class CryptoConstants
  {
    // 8 bytes initial vector for DES 3des and RC2 encrypt/decrypt init needed
    private static byte[] _iv;

    public static byte[] IV
    {
      get {
        if (_iv == null)
        {
          _iv = new byte[] { 92, 16, 111, 180, 24, 64, 216, 238 };
        }

        return _iv;
      }
    }
  }
}
