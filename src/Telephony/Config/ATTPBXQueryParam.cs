namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// PBX queries. Every query returns all PBXs for an empty argument and the one PBX for a
    /// Guid argument; the type queries also take a type name or number.
    /// </summary>
    public enum ATTPBXQueryParam
    {
        All,
        CONFIG_PBX_QRY_ALL = All,
        id = All,
        ConfigInternalPBX = All,
        ByGuid,
        GUID = ByGuid,
        Guid = ByGuid,
        eqGuid = ByGuid,
        QueryByGuid = ByGuid,
        GuidQuery = ByGuid,
        PBXGuid = ByGuid,
        PBXId = ByGuid,
        ConfigObjectProperties = ByGuid,
        CONFIG_PBX_QRY_BY_GUID = ByGuid,
        ConfigPBXList = ByGuid,
        QUERY_ALL = ByGuid,
        AllActivePBX,
        ByType,
        PBXType = ByType,
        Type = ByType,
    }

    /// <summary>
    /// Line queries: empty argument gives all lines, a Guid the one line.
    /// </summary>
    public enum ATTPBXLineQueryParam
    {
        All,
        id = All,
        Guid,
        eqGuid = Guid,
        QueryByGuid = Guid,
        ByPrimaryKey = Guid,
    }

    /// <summary>
    /// Dial param queries: empty argument gives all dial params, a Guid the one dial param.
    /// </summary>
    public enum ATTDialParamQueryParam
    {
        All,
        AllTypes = All,
        GetAll = All,
        Guid,
        GUID = Guid,
        QueryByGuid = Guid,
    }

    /// <summary>
    /// Virtual line queries: by the line's Guid, or by the owner (user) Guid.
    /// </summary>
    public enum ATTVirtualLineQueryParam
    {
        Guid,
        eqContainerGuid,
        QueryByLineNo = eqContainerGuid,
    }
}
