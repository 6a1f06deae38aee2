using System.IO;
using System.Security.Cryptography;

/// <summary>
/// Input layout is encrypted flag, compressed flag, UInt16 header length, header, 4-byte mask, then
/// payload.
/// </summary>
internal class AesDecryptor
{
    public static MemoryStream DecryptStream(Stream input)
    {
        BinaryReader reader = new BinaryReader(input);
        Aes aes = Aes.Create();
        bool encrypted = reader.ReadBoolean();
        bool compressed = reader.ReadBoolean();
        int headerLength = reader.ReadUInt16();
        byte[] header = new byte[headerLength];
        reader.Read(header, 0, headerLength);
        byte[] mask = new byte[4];
        reader.Read(mask, 0, 4);
        // Header byte i is XORed with mask[i % 4], so byte 5 uses mask[1].
        for (int i = 0; i < headerLength; i++)
        {
            header[i] = (byte)(header[i] ^ mask[i % 4]);
        }

        BinaryReader headerReader = new BinaryReader(new MemoryStream(header, false));
        // The leading string and bool are read only to skip past them.
        headerReader.ReadString();
        headerReader.ReadBoolean();
        int ivLength = headerReader.ReadByte();
        byte[] iv = new byte[ivLength];
        headerReader.Read(iv, 0, ivLength);
        // Aes rejects an IV or key of invalid size, so valid ones must be present even when the
        // payload is unencrypted.
        aes.IV = iv;
        int keyLength = headerReader.ReadByte();
        byte[] key = new byte[keyLength];
        headerReader.Read(key, 0, keyLength);
        aes.Key = key;

        MemoryStream output = new MemoryStream();
        if (encrypted)
        {
            // Disposing the CryptoStream also closes input.
            using (CryptoStream cryptoStream = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
            {
                Copy(cryptoStream, output);
            }
            // Compression sits under encryption: decrypt everything first, then inflate from the
            // start.
            if (compressed)
            {
                output.Position = 0L;
                MemoryStream inflated = new MemoryStream();
                Inflater.CopyStream(output, inflated);
                output = inflated;
            }
        }
        else if (compressed)
        {
            Inflater.CopyStream(input, output);
        }
        else
        {
            Copy(input, output);
        }
        // Rewound so the caller reads from the first byte.
        output.Position = 0L;
        return output;
    }

    private static void Copy(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        while (true)
        {
            int read = input.Read(buffer, 0, buffer.Length);
            if (read <= 0)
            {
                return;
            }
            output.Write(buffer, 0, read);
        }
    }
}
