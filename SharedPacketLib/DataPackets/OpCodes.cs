namespace SharedPacketLib.DataPackets
{
    /// <summary>
    /// What a game server sends and the licence server reads. SERIAL and QUERY_RESULT are the
    /// game server's names for RequestLicense and QueryResult.
    /// </summary>
    public enum ServerOpCode
    {
        RequestLicense = 1,
        SERIAL = RequestLicense,
        UserCountResponse = 2,
        QueryResult = 3,
        QUERY_RESULT = QueryResult,
        ServerFull = 4,
        OnPing = 5,
        SERVER_VERSION_RESPONSE = 6
    }

    /// <summary>
    /// What the licence server sends and a game server reads.
    /// </summary>
    public enum ClientOpCode
    {
        GetLicense = 1,
        LicenseAccepted = 2,
        LicenseDenied = 3,
        GetUserCountUpdate = 4,
        FireQuery = 5,
        Shutdown = 6,
        Ping = 7,
        PingOk = 8,
        ServerVersionOk = 9,
        ServerVersionNotOk = 10
    }
}
