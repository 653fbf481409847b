/// <summary>
/// Numbers are explicit and are compared against server replies, so never renumber.
/// </summary>
public enum ErrorCode
{
    /// <summary>
    /// Zero is success; every nonzero value is a failure kind.
    /// </summary>
    OK = 0,      /* Success response */
    Session = 1,  /* Session Error. (e.g. logged out) */
    Version = 2,  /* Version Error. */
    Logical = 3,  /* Logical Error. (e.g. item can't be purchased now) */
    Unknown = 4,  /* Unknown Error. */
    Network = 5   /* Network Error. (e.g. no network connection) */
}
