/*
 * Maps the auction tables to entity classes. OnModelCreating replaces EF's naming conventions with
 * the schema's own: table names equal class names, an int property ending in _ID is a key, and the
 * relations are declared with their _FK properties, because EF would not infer those names.
 * SQLiteConfiguration is a DbConfiguration in the same assembly as the context, so EF picks it up
 * and uses it to register the SQLite provider.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace AukcniSystemAPI.Models
{
    /// <summary>
    /// Databáze aukčního systému: soubor SQLite, tabulky vytváří App_Data/schema.sql.
    /// </summary>
    public class AukcniSystemEntities : DbContext
    {
        public AukcniSystemEntities()
            : base(new SQLiteConnection("Data Source=|DataDirectory|AukcniSystem.db"), true)
        {
        }

        public DbSet<Product> Product { get; set; }
        public DbSet<State> State { get; set; }
        public DbSet<BanedWords> BanedWords { get; set; }
        public DbSet<User> User { get; set; }
        public DbSet<Bid> Bid { get; set; }
        public DbSet<Notification> Notification { get; set; }
        public DbSet<Message> Message { get; set; }
        public DbSet<Score> Score { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // EF's own key rule accepts only Id or a name like ProductId, so without this line
            // Product_ID would not be a key.
            modelBuilder.Properties<int>().Where(x => x.Name.EndsWith("_ID")).Configure(x => x.IsKey());
            var user = modelBuilder.Entity<User>();
            user.HasMany(x => x.Product).WithRequired(x => x.User).HasForeignKey(x => x.User_FK);
            user.HasMany(x => x.Bid).WithRequired(x => x.User).HasForeignKey(x => x.User_FK);
            user.HasMany(x => x.Notification).WithRequired(x => x.User).HasForeignKey(x => x.User_FK);
            // A message is listed under its recipient through User1 and UserRecipient_FK; its
            // sender is User through UserInsert_FK, configured below.
            user.HasMany(x => x.Message).WithRequired(x => x.User1).HasForeignKey(x => x.UserRecipient_FK);
            user.HasMany(x => x.Score).WithRequired(x => x.User).HasForeignKey(x => x.User_FK);
            // Favorites have no entity of their own; EF reads and writes User_FK and Product_FK
            // pairs in the FavoriteProduct table.
            user.HasMany(x => x.FavoriteProduct).WithMany().Map(x => x.ToTable("FavoriteProduct").MapLeftKey("User_FK").MapRightKey("Product_FK"));
            modelBuilder.Entity<Product>().HasRequired(x => x.State).WithMany().HasForeignKey(x => x.State_FK);
            modelBuilder.Entity<Product>().HasMany(x => x.Bid).WithRequired(x => x.Product).HasForeignKey(x => x.Product_FK);
            modelBuilder.Entity<Notification>().HasRequired(x => x.Product).WithMany().HasForeignKey(x => x.Product_FK);
            modelBuilder.Entity<Message>().HasRequired(x => x.User).WithMany().HasForeignKey(x => x.UserInsert_FK);
            modelBuilder.Entity<Score>().HasRequired(x => x.User1).WithMany().HasForeignKey(x => x.UserInsert_FK);
        }
    }

    // EF6 nad System.Data.SQLite; databázi nevytváří EF, ale schema.sql
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetDatabaseInitializer<AukcniSystemEntities>(null);
        }
    }
}
