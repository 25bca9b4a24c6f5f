namespace HH.Project.Dtos
{
    /// <summary>
    /// 人员 (sales representatives); PsnNum is the 宜搭 user id.
    /// </summary>
    public class OR_Person
    {
        public int Id { get; set; }
        public string PsnNum { get; set; }
        public string Name { get; set; }
    }
}
