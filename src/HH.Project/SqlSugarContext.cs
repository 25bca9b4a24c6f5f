using AppBase;
using SqlSugar;

namespace HH.Project.Data
{
    /// <summary>
    /// The business database. Each context opens a new SqlSugarScope, which the caller disposes.
    /// </summary>
    public class SqlSugarContext
    {
        public SqlSugarScope DbContext { get; } = new SqlSugarScope(new ConnectionConfig
        {
            ConnectionString = AllCore.Setting("ConnectionString"),
            DbType = DbType.MySql,
            IsAutoCloseConnection = true
        });
    }
}
