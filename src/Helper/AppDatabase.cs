/*
 * Stores GCItemDetail rows in a SQLite file through an async connection. The constructor creates
 * the table, and the methods list, insert or update, and delete rows.
 */
using SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Booking_Delivery_App.Helper
{
    // the phone's local store of the GC items of the LR being entered
    public class AppDatabase
    {
        readonly SQLiteAsyncConnection database;

        public AppDatabase(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            // Blocks until the table exists, so the task-returning calls below can rely on it.
            database.CreateTableAsync<GCItemDetail>().Wait();
        }

        public Task<List<GCItemDetail>> GetItemsAsync()
        {
            return database.Table<GCItemDetail>().ToListAsync();
        }

        public Task<int> SaveItemsAsync(GCItemDetail item)
        {
            // An Id of 0 means the row has never been stored, so it is inserted; any other Id
            // updates the existing row.
            return item.Id != 0 ? database.UpdateAsync(item) : database.InsertAsync(item);
        }

        public Task<int> DeleteItemsAsync(GCItemDetail item)
        {
            return database.DeleteAsync(item);
        }

        public Task<int> DeleteAllAsync()
        {
            return database.DeleteAllAsync<GCItemDetail>();
        }
    }
}
