namespace Magister.Api.Enum
{
    /// <summary>
    /// Three values: Internal, Cache and Local share 0, six names including External, Api and
    /// Server share 1, and Empty is 2.
    /// </summary>
    public enum Source
    {
        Internal = 0,
        External = 1,
        Empty = 2,
        Cache = 0,
        Local = 0,
        Api = 1,
        Online = 1,
        Server = 1,
        Webservice = 1,
        Magister = 1
    }
}
