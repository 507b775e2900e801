/*
 * Entity Framework context that exposes the ModEntries set, through which Repository reads and
 * writes mod records.
 */
using System.Data.Entity;

namespace WotGoxInstaller.Data
{
    public class ModContext : DbContext
    {
        public DbSet<ModEntry> ModEntries { get; set; }
    }
}
