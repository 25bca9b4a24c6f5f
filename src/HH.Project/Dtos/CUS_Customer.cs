/*
 * One CUS_Customer table row, with province, city, area, nature, division, sales representative
 * and distributor held as nullable integer ids. The tests set CustomerTypeId to 1, 2 or 3 for the
 * three customer types, and vary IsSyncYida and UpdateTime between cases.
 */
using System;

namespace HH.Project.Dtos
{
    /// <summary>
    /// 客户
    /// </summary>
    public class CUS_Customer
    {
        public int Id { get; set; }
        public int? CustomerTypeId { get; set; }
        public string CusCode { get; set; }
        public string CompanyName { get; set; }
        public string SAPCode { get; set; }
        public int? Province { get; set; }
        public int? City { get; set; }
        public int? AreaId { get; set; }
        public string Address { get; set; }
        public string Tel { get; set; }
        public string PostCode { get; set; }
        public int? Nature { get; set; }
        public int? BusinessDivision { get; set; }
        public int? SalesRepresentativer { get; set; }
        public int? Distributor { get; set; }
        public bool? Status { get; set; }
        /// <summary>
        /// Kept as text; the tests store values that are not numbers, such as 东经121度, in the column
        /// of this exact name.
        /// </summary>
        public string Longtiude { get; set; }
        public string Latitude { get; set; }
        public bool? IsSyncYida { get; set; }
        public DateTime? UpdateTime { get; set; }
    }
}
