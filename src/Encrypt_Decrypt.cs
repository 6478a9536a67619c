using System;

/// <summary>
/// NO WORKING CIPHER HERE: the game hides some resource files and names with this class, and this project does not
/// decode them. EncryptionString hands the name back unchanged (so the plain file is looked up) and Decryption
/// refuses with NotSupportedException.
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
