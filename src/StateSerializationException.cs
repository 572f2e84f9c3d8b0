using System;

/// <summary>
/// Saved state could not be read back into its object.
/// </summary>
public class StateSerializationException : Exception
{
	public StateSerializationException(string message, Exception innerException)
		: base(message, innerException)
	{
	}
}
