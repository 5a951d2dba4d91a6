using WindowsClientBRARIVEL.Data.Model;
using System;
using System.Data.Entity;
using System.Linq;

namespace WindowsClientBRARIVEL.Data
{
    public class BRARIVELContext : DbContext
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BRARIVELContext()
        {
        }


        /// <summary>
        /// Allow DBContext to save any Card Scan
        /// </summary>
        public DbSet<DBCardScan> CardScans { get; set; }

        /// <summary>
        /// Allow DBContext to save any Candidate data
        /// </summary>
        public DbSet<DBCompetence> Competences { get; set; }

        /// <summary>
        /// Allow DBContext to save and third Party App Data stored on the smart card or competence
        /// </summary>
        public DbSet<DBThirdPartyAppletData> ThirdPartyApplets { get; set; }

        /// <summary>
        /// SQLite has no image or ntext type: the two columns are stored as blob and nvarchar.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<DBCardScan>().Property(p => p.PhotoBytes).HasColumnType("blob");
            modelBuilder.Entity<DBThirdPartyAppletData>().Property(p => p.Details).HasColumnType("nvarchar");
        }

        /// <summary>
        /// Save all Entities stored in DB
        /// </summary>
        /// <returns></returns>
        public override int SaveChanges()
        {
            // Filters the tracked entries to audited ones that are added or changed; the query is
            // lazy and runs when the loop starts, before the base save writes anything.
            var entries = ChangeTracker.Entries().Where(e => e.Entity is IAuditableEntity && (e.State == EntityState.Added || e.State == EntityState.Modified));
            foreach (var entityEntry in entries)
            {
                var currentEntity = entityEntry.Entity as IAuditableEntity;
                if (currentEntity != null)
                {
                    var currentUsername = System.Threading.Thread.CurrentPrincipal.Identity.Name;
                    // One timestamp per entity, in local time, so a new record gets identical
                    // created and updated times.
                    var now = DateTime.Now;
                    if (entityEntry.State == EntityState.Added)
                    {
                        currentEntity.CreatedBy = currentUsername;
                        currentEntity.CreatedDate = now;
                    }
                    else
                    {
                        // Records that are not new keep their stored creator and creation time,
                        // even when the attached entity holds other values in those fields.
                        Entry(currentEntity).Property(x => x.CreatedBy).IsModified = false;
                        Entry(currentEntity).Property(x => x.CreatedDate).IsModified = false;
                    }
                    // Every added or changed audited entry is stamped.
                    currentEntity.UpdatedBy = currentUsername;
                    currentEntity.UpdatedDate = now;
                }
            }
            // Returns the base result, the number of state entries written.
            return base.SaveChanges();
        }
    }
}
