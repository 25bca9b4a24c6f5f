// Stand-in for the SqlSugar ORM, which no package registry here serves. It holds only the members
// that this program calls and hands the SQL work to MySqlConnector, with Dapper for mapping: each
// entity is the table named as its class, a query reads that table's rows and applies the
// predicate to them, inserts leave out the auto-increment Id and updates write every column by Id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Dapper;
using MySqlConnector;

namespace SqlSugar
{
    public enum DbType
    {
        MySql
    }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public DbType DbType { get; set; }
        public bool IsAutoCloseConnection { get; set; }
    }

    public class SqlSugarScope : IDisposable
    {
        private readonly ConnectionConfig config;

        public SqlSugarScope(ConnectionConfig config)
        {
            this.config = config;
        }

        public SugarQueryable<T> Queryable<T>()
        {
            return new SugarQueryable<T>(() => Run(db => db.Query<T>($"SELECT * FROM `{typeof(T).Name}`").ToList()));
        }

        public SugarCommand Insertable<T>(T entity)
        {
            var columns = Columns<T>().Where(c => c != "Id").ToList();
            string sql = $"INSERT INTO `{typeof(T).Name}` ({string.Join(",", columns.Select(c => $"`{c}`"))}) VALUES ({string.Join(",", columns.Select(c => "@" + c))})";
            return new SugarCommand(() => Run(db => db.Execute(sql, entity)));
        }

        public SugarCommand Updateable<T>(T entity)
        {
            var columns = Columns<T>().Where(c => c != "Id");
            string sql = $"UPDATE `{typeof(T).Name}` SET {string.Join(",", columns.Select(c => $"`{c}`=@{c}"))} WHERE `Id`=@Id";
            return new SugarCommand(() => Run(db => db.Execute(sql, entity)));
        }

        public void Dispose()
        {
        }

        private static IEnumerable<string> Columns<T>()
        {
            return typeof(T).GetProperties().Select(p => p.Name);
        }

        private TResult Run<TResult>(Func<MySqlConnection, TResult> work)
        {
            using (var db = new MySqlConnection(config.ConnectionString))
            {
                return work(db);
            }
        }
    }

    public class SugarQueryable<T>
    {
        private readonly Func<List<T>> rows;

        internal SugarQueryable(Func<List<T>> rows)
        {
            this.rows = rows;
        }

        public SugarQueryable<T> Where(Expression<Func<T, bool>> predicate)
        {
            var test = predicate.Compile();
            return new SugarQueryable<T>(() => rows().Where(test).ToList());
        }

        public T First()
        {
            return rows().First();
        }

        public List<T> ToList()
        {
            return rows();
        }
    }

    public class SugarCommand
    {
        private readonly Func<int> command;

        internal SugarCommand(Func<int> command)
        {
            this.command = command;
        }

        public int ExecuteCommand()
        {
            return command();
        }
    }
}
