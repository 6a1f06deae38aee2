namespace Quarovel;

/// <summary>
/// The exception thrown when an argument given to a Quarovel member is not valid.
/// </summary>
public class QuarovelException : ArgumentException {
    public QuarovelException(string message, string paramName) : base(message, paramName) {
    }
}
