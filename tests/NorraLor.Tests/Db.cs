/*
 * Test helpers that create SQLite files and run a single query on them. Each call opens its own
 * connection and disposes it before returning, so no connection stays open between calls.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace NorraLor.Tests
{
    /// <summary>Makes and reads SQLite files for the tests, on connections of their own.</summary>
    internal static class Db
    {
        /// <summary>
        /// Builds two tables, an index, a trigger and a view, and inserts three item rows, two of
        /// them named apple.
        /// </summary>
        public const string Sample =
            "CREATE TABLE item(id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, qty INTEGER DEFAULT 5, pic BLOB);" +
            "CREATE INDEX ix_item_name ON item(name);" +
            "CREATE TRIGGER tr_item AFTER DELETE ON item BEGIN INSERT INTO log(msg) VALUES (old.name); END;" +
            "CREATE TABLE log(msg TEXT);" +
            "CREATE VIEW v_item AS SELECT id, name FROM item;" +
            "INSERT INTO item(name, qty, pic) VALUES ('apple', 3, x'0102'), ('banana', 7, NULL), ('apple', 1, NULL);";

        public static string Create(string dir, string name, string sql)
        {
            string path = Path.Combine(dir, name);
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + path))
            {
                con.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, con))
                {
                    // The whole semicolon-separated script is passed in one command; opening a
                    // path that does not exist creates the file.
                    cmd.ExecuteNonQuery();
                }
            }
            return path;
        }

        public static object Scalar(string path, string sql)
        {
            using (SQLiteConnection con = new SQLiteConnection("Data Source=" + path))
            {
                con.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, con))
                {
                    return cmd.ExecuteScalar();
                }
            }
        }
    }
}
