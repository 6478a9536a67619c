using System;

/// <summary>
/// Names and files that the game hides. EncryptionString gives the name a file is looked up by (the name as it is);
/// Decryption is not available and throws NotSupportedException.
/// </summary>
public static class Encrypt_Decrypt
{
    public static string EncryptionString(string text)
    {
        return text;
    }

    public static byte[] Decryption(byte[] data)
    {
        throw new NotSupportedException("Encrypt_Decrypt: decryption of hidden resources is not provided");
    }
}
