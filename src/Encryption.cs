/*
 * Wraps SimplerAES string encryption for floats and ints, which are stored as strings. On decrypt,
 * any failure yields the caller's default value.
 */
using System.Globalization;

public static class Encryption
{
	public static float DecryptFloat(SimplerAES aes, string encrypted, float defaultValue = 0)
	{
		try
		{
			// A decrypt failure returns the default as an invariant string, which then parses back
			// to the default. An unparsable plaintext throws and is caught below.
			return float.Parse(DecryptString(aes, encrypted, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
		}
		catch
		{
			return defaultValue;
		}
	}

	public static string EncryptFloat(SimplerAES aes, float value)
	{
		return EncryptString(aes, value.ToString(CultureInfo.InvariantCulture));
	}

	public static int DecryptInt(SimplerAES aes, string encrypted, int defaultValue = 0)
	{
		try
		{
			// As with floats, a failed decrypt returns the default's text, and a parse failure
			// falls through to the catch.
			return int.Parse(DecryptString(aes, encrypted, defaultValue.ToString()), CultureInfo.InvariantCulture);
		}
		catch
		{
			return defaultValue;
		}
	}

	public static string EncryptInt(SimplerAES aes, int value)
	{
		return EncryptString(aes, value.ToString());
	}

	public static string EncryptString(SimplerAES aes, string value)
	{
		return aes.Encrypt(value);
	}

	public static string DecryptString(SimplerAES aes, string encrypted, string defaultValue = "")
	{
		try
		{
			// Any exception from Decrypt, such as bad input or a wrong key, is swallowed and
			// replaced by defaultValue.
			return aes.Decrypt(encrypted);
		}
		catch
		{
			return defaultValue;
		}
	}
}
