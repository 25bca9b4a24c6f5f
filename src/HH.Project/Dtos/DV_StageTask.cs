/*
 * One DV_StageTask table row, with no Id property. The copy test reads rows into it and checks
 * Task, type, stage, percentage and notes, and that CreateTime is set.
 */
using System;

namespace HH.Project.Dtos.世达
{
    /// <summary>
    /// 阶段任务
    /// </summary>
    public class DV_StageTask
    {
        public int BuId { get; set; }
        public int? IdType { get; set; }
        public int? IdStage { get; set; }
        public string Task { get; set; }
        public decimal? Percentage { get; set; }
        public string Ps { get; set; }
        public string Memo { get; set; }
        public DateTime? CreateTime { get; set; }
    }
}
