namespace WindowsClientBRARIVEL.Model
{
    /// <summary>
    /// The state of a card read. Success and Successful are one status, and so are Failed and
    /// Rejected. All is no status: it asks for reads of every status.
    /// </summary>
    public enum CardScanStatus
    {
        Pending,
        Successful,
        Success = Successful,
        Rejected,
        Failed = Rejected,
        Completed,
        All
    }

    /// <summary>
    /// The period of creation a list is limited to. None (no filters) is All: the creation date is
    /// ignored.
    /// </summary>
    public enum FilterBy
    {
        None,
        All = None,
        Last3Days,
        Week,
        Month,
        BRARIVELNumber,
        Name,
        ExpiryDate,
        DateOfBirth
    }

    /// <summary>
    /// The order of a list. None leaves it unsorted.
    /// </summary>
    public enum SortBy
    {
        None,
        Default,
        ExpiryDateAsc,
        ExpiryDateDesc,
        NameAsc,
        NameDesc,
        DateAsc,
        DateDesc
    }
}
