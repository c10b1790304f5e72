namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// Column positions of the key and the value in an extended settings row.
    /// </summary>
    public enum ECTIParamValues
    {
        TelParameterName = 4,
        TelValueString = 5,
    }
}
