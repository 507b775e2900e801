using System.Data.Entity;

namespace WotGoxInstaller.Data
{
    // SQLite's EF6 provider cannot create a database: this makes ModEntries as ModEntry maps it.
    public class ModSchema : IDatabaseInitializer<ModContext>
    {
        public void InitializeDatabase(ModContext context)
        {
            // IF NOT EXISTS lets this run again on an existing database. The unique index on Title
            // allows at most one row per title.
            context.Database.ExecuteSqlCommand(
                @"CREATE TABLE IF NOT EXISTS ModEntries (
                    ID INTEGER PRIMARY KEY AUTOINCREMENT,
                    Title nvarchar(400) NOT NULL,
                    DownloadLink TEXT NOT NULL,
                    DetailLink TEXT NOT NULL,
                    PubDate datetime NOT NULL);
                CREATE UNIQUE INDEX IF NOT EXISTS TitleIndex ON ModEntries (Title);");
        }
    }
}
