/*
 * Maps operation log rows, each with a description and a content text.
 */
using SqlSugar;

namespace BelraNo.Ms.Data.Entitys
{
    /// <summary>
    /// Neither column sets a length or nullability here, so both use the mapper's defaults.
    /// </summary>
    [SugarTable("mk_sys_operate_logs", IsDisabledUpdateAll = true)]
    public class MsOperateLogEntity : BaseEntity
    {
        [SugarColumn(ColumnName = "desc")]
        public string Desc { set; get; }

        [SugarColumn(ColumnName = "content")]
        public string Content { set; get; }
    }
}
