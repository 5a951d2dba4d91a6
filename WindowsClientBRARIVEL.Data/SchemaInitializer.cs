using System.Data.Entity;
using System.IO;

namespace WindowsClientBRARIVEL.Data
{
    /// <summary>
    /// The SQLite provider cannot create a database, so the tables are created from Schema.sql,
    /// which leaves tables that exist as they are.
    /// </summary>
    public class SchemaInitializer : IDatabaseInitializer<BRARIVELContext>
    {
        public void InitializeDatabase(BRARIVELContext context)
        {
            using (var stream = typeof(SchemaInitializer).Assembly.GetManifestResourceStream("WindowsClientBRARIVEL.Data.Schema.sql"))
            using (var reader = new StreamReader(stream))
            {
                context.Database.ExecuteSqlCommand(reader.ReadToEnd());
            }
        }
    }
}
