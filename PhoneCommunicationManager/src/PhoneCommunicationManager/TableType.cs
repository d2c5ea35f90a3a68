namespace PhoneCommunicationManager
{
    /// <summary>
    /// Inserting members shifts later values, including PhoneBookMaintenanceTable.
    /// </summary>
    enum TableType : int
    {
        // Phone book configuration files
        ImagesTable,
        GroupTable,

        // Table of PhoneBook.csv
        PhoneBookMaintenanceTable
    }
}
