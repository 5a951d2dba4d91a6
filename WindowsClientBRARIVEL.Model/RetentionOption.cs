namespace WindowsClientBRARIVEL.Model
{
    /// <summary>
    /// How long stored card reads are kept.
    /// </summary>
    public class RetentionOption
    {
        /// <summary>
        /// Each period's value is its number of days.
        /// </summary>
        public enum Period
        {
            Week = 7,
            Month = 30,
            ThreeMonths = 90,
            SixMonths = 180,
            Year = 365
        }
    }
}
