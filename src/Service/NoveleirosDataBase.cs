using SQLite;
using SydaBex.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SydaBex.Service
{
    /// <summary>
    /// The local SQLite database: favourites (YoutubeItem) and watch history (History), keyed by
    /// the episode's Id.
    /// </summary>
    public class NoveleirosDataBase
    {
        readonly SQLiteAsyncConnection database;

        public NoveleirosDataBase(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            database.CreateTableAsync<YoutubeItem>().Wait();
            database.CreateTableAsync<History>().Wait();
        }

        public Task<List<YoutubeItem>> GetYoutubeItems() => database.Table<YoutubeItem>().ToListAsync();

        /// <summary>
        /// The saved favourite with that Id, or null.
        /// </summary>
        public Task<YoutubeItem> CheckExistentYoutubeItem(string id) => database.FindAsync<YoutubeItem>(id);

        public Task<int> SaveYoutubeItem(YoutubeItem item) => database.InsertOrReplaceAsync(item);

        public Task<int> DeleteYoutubeItem(YoutubeItem item) => database.DeleteAsync(item);

        public Task<List<History>> GetHistories() => database.Table<History>().ToListAsync();

        public Task<int> SaveHistories(History history) => database.InsertOrReplaceAsync(history);
    }
}
