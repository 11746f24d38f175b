using System;
using BrivaRel.Database;
using BrivaRel.GarvaNor;
using Microsoft.Data.SqlClient;
using Xunit;

namespace BrivaRel.Tests
{
    // A database of its own on the SQL Server that BRIVAREL_TEST_SQLSERVER names ("127.0.0.1,PORT";
    // .ci/run starts the stand-in in stubs/SqlServer there).
    public class TestDatabase : IDisposable
    {
        public TestDatabase()
        {
            Name = "BrivaRelTests_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var command = new SSDbCommand(Connection(""), "");
            command.CommandText = "CREATE DATABASE [" + Name + "]";
            command.ExecuteNonQuery();
            command.Close();
        }

        public string Name { get; }

        public static SSDBConnection Connection(string database, string password = null)
        {
            return new SSDBConnection
            {
                SQLServerName = Environment.GetEnvironmentVariable("BRIVAREL_TEST_SQLSERVER") ?? "127.0.0.1,14330",
                DefaultDatabase = database,
                AuthenticationType = SSDBConnection.AuthenticationTypes.SQLServer,
                SQLUserName = Environment.GetEnvironmentVariable("BRIVAREL_TEST_SQLUSER") ?? "postgres",
                SQLPassword = password ?? Environment.GetEnvironmentVariable("BRIVAREL_TEST_SQLPASSWORD") ?? "postgres",
                SQLSavePassword = true,
                TrustServerCertificate = true
            };
        }

        public void Dispose()
        {
        }
    }

    public class DatabaseTests : IClassFixture<TestDatabase>
    {
        private readonly TestDatabase _database;

        public DatabaseTests(TestDatabase database)
        {
            _database = database;
        }

        [Fact]
        public void CommandKeepsCommittedRowsDropsRolledBackOnesAndCollectsMessages()
        {
            var command = new SSDbCommand(TestDatabase.Connection(_database.Name), "");
            command.CommandText = "CREATE TABLE [dbo].[Orders] ([ID] INT IDENTITY(1,1) PRIMARY KEY, [Item] NVARCHAR(50))";
            command.ExecuteNonQuery();

            command.BeginTransaction();
            command.CommandText = "INSERT INTO [dbo].[Orders] ([Item]) VALUES (@Item)";
            command.Parameters.AddWithValue("@Item", "kept");
            command.ExecuteNonQuery();
            command.CommitTransaction();

            command.BeginTransaction();
            command.Parameters["@Item"].Value = "dropped";
            command.ExecuteNonQuery();
            command.RollbackTransaction();

            command.Parameters.Clear();
            command.Command.Transaction = null;
            command.CommandText = "PRINT 'counted'; SELECT COUNT(*) FROM [dbo].[Orders]";
            int count = command.ExecuteScalar();
            command.Close();

            Assert.Equal(1, count);
            Assert.Contains("counted", command.Result);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheLoginError()
        {
            var error = Assert.Throws<SqlException>(() => new SSDbCommand(TestDatabase.Connection(_database.Name, "wrong"), ""));
            Assert.Equal(18456, error.Number);
        }
    }
}
