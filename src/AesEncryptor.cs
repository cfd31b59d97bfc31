using System;

/// <summary>
/// The decoder of the encrypted asset bundles. Those bundles are not decoded in this build: the
/// bundles are served plain and AssetBundleSettings.UseEncryption is false, so Decrypt is never
/// reached.
/// </summary>
public static class AesEncryptor
{
    public static byte[] Decrypt(byte[] data)
    {
        throw new NotSupportedException("Encrypted asset bundles are not decoded in this build.");
    }
}
