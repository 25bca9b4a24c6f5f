/*
 * One AC_SysRoles table row: an integer id and a name.
 */
namespace HH.Project.Dtos
{
    /// <summary>
    /// 事业部
    /// </summary>
    public class AC_SysRoles
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
