/// <summary>
/// Returns value with every UTF-16 char XORed with the low 16 bits of key, using one shared
/// XorDecryptor. Applying it twice with the same key restores the input.
/// </summary>
internal sealed class StringDecryptor
{
	public static string DecodeString(string value, int key)
	{
		return StringDecryptor.XorDecryptor.Instance.XorWithKey(value, key);
	}

	private sealed class XorDecryptor
	{
		private XorDecryptor()
		{
		}

		public string XorWithKey(string value, int key)
		{
			int index = value.Length;
			char[] chars = value.ToCharArray();
			while (--index >= 0)
			{
				chars[index] = (char)(chars[index] ^ key);
			}
			return new string(chars);
		}

		public static readonly StringDecryptor.XorDecryptor Instance = new StringDecryptor.XorDecryptor();
	}
}
