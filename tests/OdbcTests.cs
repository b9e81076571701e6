/*
 * Runs databaseCommon and OdbcManager against a live ODBC source, taken from COMMONBASE_ODBC or a
 * local PostgreSQL default. One test creates, fills, updates, deletes and reads a throwaway table.
 * The other checks that a wrong password or an empty string makes connecting return false.
 */
using System;
using System.Data;
using Common.Base;
using Xunit;

namespace Tests
{
	public class OdbcTests
	{
		private static readonly string cs = Environment.GetEnvironmentVariable("COMMONBASE_ODBC")
			?? "Driver={PostgreSQL Unicode};Server=localhost;Port=5432;Database=commonbase;Uid=commonbase;Pwd=commonbase;";

		[Fact]
		public void DatabaseCommonSavesAndLoads()
		{
			// A random table name keeps repeated or parallel runs from colliding.
			string table = "t" + Guid.NewGuid().ToString("N");
			databaseCommon db = new databaseCommon();
			Assert.True(db.databaseConnect(cs));
			Assert.True(db.saveDatabase("CREATE TABLE " + table + " (id int, name varchar(20))"));
			Assert.True(db.saveDatabase("INSERT INTO " + table + " VALUES (1, 'one'), (2, 'two'), (3, '')"));
			Assert.True(db.saveDatabase("UPDATE " + table + " SET name = 'TWO' WHERE id = 2"));
			Assert.True(db.saveDatabase("DELETE FROM " + table + " WHERE id = 1"));
			Assert.False(db.saveDatabase("INSERT INTO nosuchtable VALUES (1)"));

			DataSet ds = new DataSet();
			Assert.True(db.loadDatabase("SELECT id, name FROM " + table + " ORDER BY id", ds, "rows"));
			Assert.Equal(2, ds.Tables["rows"].Rows.Count);
			Assert.Equal("TWO", ds.Tables["rows"].Rows[0]["name"]);
			// A second load on the same connection is expected to return false, so the test
			// reconnects before the next query.
			Assert.False(db.loadDatabase("SELECT 1", new DataSet(), "again"));
			Assert.True(db.databaseConnect(cs));
			Assert.True(db.loadDatabase("SELECT 1 AS one", new DataSet(), "again"));

			OdbcManager om = new OdbcManager();
			om.odbc_conn.constr = cs;
			// Each field ends in ';' and each row in '、'; the empty name of row 3 comes back as
			// '@'.
			Assert.Equal("2;TWO;、3;@;、", om.query("SELECT id, name FROM " + table + " ORDER BY id"));
			Assert.Equal(0, om.odbc_conn.state);
			// The table is dropped through a fresh connection.
			Assert.True(db.databaseConnect(cs));
			db.saveDatabase("DROP TABLE " + table);
			db.databaseClose();
		}

		[Fact]
		public void WrongConnectionStringGivesFalse()
		{
			Assert.False(new databaseCommon().databaseConnect(cs.Replace("Pwd=commonbase", "Pwd=wrong")));
			Assert.False(new databaseCommon().databaseConnect(string.Empty));
		}
	}
}
