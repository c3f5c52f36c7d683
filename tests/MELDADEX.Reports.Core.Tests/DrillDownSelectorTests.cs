/*
 * Looks up store records through drill-down columns in the test store. It covers a bracketed table
 * name, a customer account in the plain and central lookups, an item code, a column with no
 * drill-down table and a field with no table prefix.
 */
using Xunit;

namespace MELDADEX.Reports.Core.Tests
{
    public class DrillDownSelectorTests
    {
        [Fact]
        public void GetTableIdentifierByDrillDownColumn_FindsTheRecordBehindACell()
        {
            string store = TestFiles.ConnectionString;

            // The brackets around Transaction are gone from TableName; the batch number comes from
            // the store row.
            DrillDownData transaction = DrillDownSelector.GetTableIdentifierByDrillDownColumn(store, "[Transaction].TransactionNumber", 1001);
            Assert.Equal((1001, 7, "Transaction"), (transaction.ID, transaction.BatchNumber, transaction.TableName));
            Assert.Equal(42, DrillDownSelector.GetTableIdentifierByDrillDownColumn(store, "Customer.AccountNumber", "C-0042").ID);
            // The central lookup also returns AutoID besides the customer's ID.
            DrillDownData central = DrillDownSelector.GetTableIdentifierByDrillDownColumnForCentral(store, "Customer.AccountNumber", "C-0042");
            Assert.Equal((3, 42), (central.AutoID, central.ID));
            DrillDownData item = DrillDownSelector.GetTableIdentifierByDrillDownColumn(store, "Item.ItemLookupCode", "HAMMER-16");
            Assert.Equal((5, "Item"), (item.ID, item.TableName));
            DrillDownData cashier = DrillDownSelector.GetTableIdentifierByDrillDownColumn(store, "Cashier.Name", "Ann");
            // Cashier gives an object with ID 0 and an empty table name, not null.
            Assert.Equal((0, ""), (cashier.ID, cashier.TableName));
            // A field name without a table prefix gives null.
            Assert.Null(DrillDownSelector.GetTableIdentifierByDrillDownColumn(store, "AccountNumber", "C-0042"));
        }
    }
}
