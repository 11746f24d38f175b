/*
 * These tests check the model types directly, with no Excel host or database. Each test builds its
 * own objects and reads them back, so no test depends on another. They cover copies that later
 * edits must not reach back through, a key hash that depends on its values and their order, text
 * compression that round-trips, connection strings built from settings plus a typed password, and
 * the defaults of column protection and foreign-key objects.
 */
using System.Collections.Generic;
using BrivaRel.GarvaNor;
using Xunit;

namespace BrivaRel.Tests
{
    // Rules of part 001's model that the import and save jobs rest on.
    public class ModelTests
    {
        [Fact]
        public void DcrCopyIsIndependentOfItsSource()
        {
            // The copy is edited in each part it holds: an element of C, the UCI list, a value in
            // K and K's hash. The source must then still read "a", hold one UCI entry and "7". If
            // the copy shared any of these lists or objects, these asserts would fail.
            var source = new DCR();
            source.C.Add(new C { I = 1, V = "a" });
            source.UCI.Add(3);
            source.K.PrimaryKeyValue.Add(new C { I = 1, V = "7" });
            source.K.AddKeyToHash("7");

            var copy = new DCR(source);
            copy.C[0].V = "b";
            copy.UCI.Add(4);
            copy.K.PrimaryKeyValue[0].V = "8";
            copy.K.AddKeyToHash("8");

            Assert.Equal("a", source.C[0].V);
            Assert.Single(source.UCI);
            Assert.Equal("7", source.K.PrimaryKeyValue[0].V);
            // The copy hashes "8" on top of whatever it took from the source, so the two hashes
            // can only match if that call also changed the source's hash.
            Assert.NotEqual(source.K.PrimaryKeyHash, copy.K.PrimaryKeyHash);
        }

        [Fact]
        public void KeyHashTellsKeysApartByValuesAndOrder()
        {
            // Each call starts from a new PrimaryKey, so the hashes compared below share no state
            // and differ only by the values given and their order.
            string Hash(params string[] values)
            {
                var key = new PrimaryKey();
                foreach (var v in values) key.AddKeyToHash(v);
                return key.PrimaryKeyHash;
            }

            Assert.Equal(Hash("1", "2"), Hash("1", "2"));
            Assert.NotEqual(Hash("1", "2"), Hash("2", "1"));
            // If the values were simply joined, ("12", "") and ("1", "2") would both read "12".
            // The hash must keep where one value ends and the next begins.
            Assert.NotEqual(Hash("12", ""), Hash("1", "2"));
        }

        [Fact]
        public void CompressionRoundTripsText()
        {
            // The 5000 repeated 'x' characters give compression something to shrink, and the
            // non-ASCII letters must come back unchanged after decompression.
            string text = "SELECT * FROM [dbo].[Orders] -- åäö " + new string('x', 5000);
            string compressed = Compression.CompressString(text);
            Assert.True(compressed.Length < text.Length);
            Assert.Equal(text, Compression.DecompressString(compressed));
        }

        [Fact]
        public void SqlServerConnectionStringFollowsItsSettings()
        {
            var connection = new SSDBConnection
            {
                SQLServerName = "127.0.0.1,1433",
                DefaultDatabase = "Sales",
                AuthenticationType = SSDBConnection.AuthenticationTypes.SQLServer,
                SQLUserName = "anna",
                SQLPassword = "saved",
                TrustServerCertificate = true
            };

            // The same object is read three times while one setting changes between reads: first
            // the typed password is used, then the stored one once saving is on, then integrated
            // security under Windows authentication.
            string notSaved = connection.GetConnectionString("typed");
            connection.SQLSavePassword = true;
            string saved = connection.GetConnectionString("typed");
            connection.AuthenticationType = SSDBConnection.AuthenticationTypes.Windows;
            string windows = connection.GetConnectionString("typed");

            // Parsing the string back with SqlConnectionStringBuilder checks the values
            // themselves, whatever key spelling or order the string uses.
            var builder = new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(notSaved);
            Assert.Equal("127.0.0.1,1433", builder.DataSource);
            Assert.Equal("Sales", builder.InitialCatalog);
            Assert.Equal("typed", builder.Password);
            Assert.True(builder.TrustServerCertificate);
            Assert.Equal("saved", new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(saved).Password);
            Assert.True(new Microsoft.Data.SqlClient.SqlConnectionStringBuilder(windows).IntegratedSecurity);
        }

        [Fact]
        public void PostgreSqlConnectionStringUsesTheTypedPasswordUnlessSaved()
        {
            var connection = new SSDBConnectionPG { Host = "db", Database = "sales", Username = "anna", Password = "saved" };
            Assert.Contains("password=typed;", connection.GetConnectionString("typed"));
            connection.SQLSavePassword = true;
            Assert.Contains("password=saved;", connection.GetConnectionString("typed"));
            // The PostgreSQL string must carry no SQL Server–only key even though the same
            // settings names are used.
            Assert.DoesNotContain("TrustServerCertificate", connection.GetConnectionString("typed"));
        }

        [Fact]
        public void PostgreSqlPasswordWithASemicolonStaysOneValue()
        {
            var connection = new SSDBConnectionPG { Host = "db", Database = "sales", Username = "anna" };
            // DbConnectionStringBuilder splits on unquoted semicolons. Unless the password is
            // quoted, "se;cret" would be cut into "se" and a stray key.
            var builder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connection.GetConnectionString("se;cret") };
            Assert.Equal("se;cret", builder["password"]);
        }

        [Fact]
        public void ColumnProtectionCopyKeepsIdentityAndNullGivesDefaults()
        {
            var source = new SSDataDrivenColumnProtection { Description = "Locked", ColumnLockingType = SSDataDrivenColumnProtection.enumColumnLockingType.OnlyColor };
            var copy = new SSDataDrivenColumnProtection(source);
            // A null source gives a new UniqueID and the ProtectAndColor locking type. A real
            // source keeps both its id and its locking type.
            var fromNull = new SSDataDrivenColumnProtection(null);

            Assert.Equal(source.UniqueID, copy.UniqueID);
            Assert.Equal(SSDataDrivenColumnProtection.enumColumnLockingType.OnlyColor, copy.ColumnLockingType);
            Assert.NotEqual(source.UniqueID, fromNull.UniqueID);
            Assert.Equal(SSDataDrivenColumnProtection.enumColumnLockingType.ProtectAndColor, fromNull.ColumnLockingType);
        }

        [Fact]
        public void ForeignKeyLookupImportNameFollowsItsId()
        {
            var foreignKey = new SSForeignKey { UniqueID = "ab-cd-ef" };
            // The lookup name is "Lookup_" plus UniqueID with each '-' turned into '_', so
            // "ab-cd-ef" gives "Lookup_ab_cd_ef".
            Assert.Equal("Lookup_ab_cd_ef", foreignKey.GetLookupImportName());
            // Assert.Empty throws on null, so a new foreign key must start with an empty fixed
            // list, not a null one.
            Assert.Empty(foreignKey.lstLookupFixedList);
        }
    }
}
