namespace WindowsClientBRARIVEL.Model
{
    /// <summary>
    /// The counts the dashboard shows: rejected, pending and new successful reads.
    /// </summary>
    public class DashboardStats
    {
        private int _noOfRejected;
        private int _noOfPending;
        private int _noOfNewSuccessful;

        public DashboardStats() { }

        public int NoOfRejected { get => _noOfRejected; set => _noOfRejected = value; }
        public int NoOfPending { get => _noOfPending; set => _noOfPending = value; }
        public int NoOfNewSuccessful { get => _noOfNewSuccessful; set => _noOfNewSuccessful = value; }
    }
}
