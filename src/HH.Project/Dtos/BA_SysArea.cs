/*
 * One BA_SysArea table row: an integer id and its name.
 */
namespace HH.Project.Dtos
{
    /// <summary>
    /// 省市区域
    /// </summary>
    public class BA_SysArea
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
