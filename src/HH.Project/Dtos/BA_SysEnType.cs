namespace HH.Project.Dtos
{
    /// <summary>
    /// 枚举类型 (customer types, natures, areas), grouped by Describe.
    /// </summary>
    public class BA_SysEnType
    {
        public int Id { get; set; }
        public string Describe { get; set; }
        public string Name { get; set; }
    }
}
