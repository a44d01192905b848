namespace Elnebex.Lib.Objects.Functions;

/// <summary>
/// How the user who created a job was authenticated.
/// </summary>
public enum AuthTypeEnum
{
    ApiKey,
    RapidApi,
}
