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
    [DbConfigurationType(typeof(SQLiteConfiguration))]
    public class AukcniSystemEntities : DbContext
    {
        static AukcniSystemEntities()
        {
            Database.SetInitializer<AukcniSystemEntities>(null);
        }

        public AukcniSystemEntities()
            : base(new SQLiteConnection("Data Source=|DataDirectory|AukcniSystem.db"), true)
        {
        }

        public virtual DbSet<Product> Product { get; set; }
        public virtual DbSet<State> State { get; set; }
        public virtual DbSet<BanedWords> BanedWords { get; set; }
        public virtual DbSet<User> User { get; set; }
        public virtual DbSet<Bid> Bid { get; set; }
        public virtual DbSet<Notification> Notification { get; set; }
        public virtual DbSet<Message> Message { get; set; }
        public virtual DbSet<Score> Score { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Properties<int>().Where(x => x.Name.EndsWith("_ID")).Configure(x => x.IsKey());
            modelBuilder.Entity<Product>().HasRequired(x => x.User).WithMany(x => x.Product).HasForeignKey(x => x.User_FK);
            modelBuilder.Entity<Product>().HasRequired(x => x.State).WithMany().HasForeignKey(x => x.State_FK);
            modelBuilder.Entity<Bid>().HasRequired(x => x.Product).WithMany(x => x.Bid).HasForeignKey(x => x.Product_FK);
            modelBuilder.Entity<Bid>().HasRequired(x => x.User).WithMany(x => x.Bid).HasForeignKey(x => x.User_FK);
            modelBuilder.Entity<Notification>().HasRequired(x => x.User).WithMany(x => x.Notification).HasForeignKey(x => x.User_FK);
            modelBuilder.Entity<Notification>().HasRequired(x => x.Product).WithMany().HasForeignKey(x => x.Product_FK);
            modelBuilder.Entity<Message>().HasRequired(x => x.User).WithMany().HasForeignKey(x => x.UserInsert_FK);
            modelBuilder.Entity<Message>().HasRequired(x => x.User1).WithMany(x => x.Message).HasForeignKey(x => x.UserRecipient_FK);
            modelBuilder.Entity<Score>().HasRequired(x => x.User).WithMany(x => x.Score).HasForeignKey(x => x.User_FK);
            modelBuilder.Entity<Score>().HasRequired(x => x.User1).WithMany().HasForeignKey(x => x.UserInsert_FK);
            modelBuilder.Entity<User>().HasMany(x => x.FavoriteProduct).WithMany()
                .Map(x => x.ToTable("FavoriteProduct").MapLeftKey("User_FK").MapRightKey("Product_FK"));
        }
    }

    /// <summary>
    /// EF6 provider System.Data.SQLite, nastavený v kódu místo app.config.
    /// </summary>
    public class SQLiteConfiguration : DbConfiguration
    {
        public SQLiteConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
        }
    }
}
