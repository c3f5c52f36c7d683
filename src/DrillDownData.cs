/*
 * Holds where a drill-down leads: table name, row identifiers and, for transactions, a batch
 * number.
 */
namespace MELDADEX.Reports.Core
{
    public class DrillDownData
    {
        string tableName;

        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        /// <summary>
        /// Only the Central lookup assigns this; it stays 0 elsewhere.
        /// </summary>
        int autoID;

        public int AutoID
        {
            get { return autoID; }
            set { autoID = value; }
        }

        int id;

        public int ID
        {
            get { return id; }
            set { id = value; }
        }


        /// <summary>
        /// Set only for Transaction rows.
        /// </summary>
        int batchNumber;

        public int BatchNumber
        {
            get { return batchNumber; }
            set { batchNumber = value; }
        }
    }
}
