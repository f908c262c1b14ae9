namespace IXVEVO.RALSATO.V4.Ext.Lib.Model
{
    /// <summary>
    /// Account type of the destination printer's organization, from the ticket's Account_Type.
    /// </summary>
    public enum OrganizationTypeEnum
    {
        Unknown,
        SMB,
        Personal
    }
}
