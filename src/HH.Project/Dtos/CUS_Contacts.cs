namespace HH.Project.Dtos
{
    /// <summary>
    /// 客户联系人; YidaId is the contact's 宜搭 entry.
    /// </summary>
    public class CUS_Contacts
    {
        public int IdCustomer { get; set; }
        public int? IdDivision { get; set; }
        public string Name { get; set; }
        public string MobilePhone { get; set; }
        public string Mail { get; set; }
        public bool IsSyncYida { get; set; }
        public string YidaId { get; set; }
    }
}
