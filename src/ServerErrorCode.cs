/// <summary>
/// Error codes a server response can report; Unknown is fixed at 99, and the others count up from
/// None at 0.
/// </summary>
public enum ServerErrorCode
{
    None,
    ServerError,
    InvalidData,
    ExpiredAccessToken,
    InvalidAccessToken,
    ExpiredRefreshToken,
    InvalidRefreshToken,
    RevokedRefreshToken,
    UnrenewaledRefreshToken,
    NoEntry,
    DuplicateEntry,
    InvalidRequest,
    Unknown = 99
}
