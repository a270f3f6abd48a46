/// <summary>
/// Names the server endpoints, and each member carries its relative request path as an EnumString
/// argument.
/// </summary>
public enum Api
{
    [EnumString("auth/login")]
    Login,
    [EnumString("auth/verifyRefreshToken")]
    VerifyRefreshToken,
    [EnumString("update/loadData")]
    LoadData,
    [EnumString("update/saveData")]
    SaveData,
    [EnumString("update/purchaseByCash")]
    PurchaseByCash,
    [EnumString("load/createTime")]
    LoadCreateTime
}
