using BelraNo.Dataview;
using BelraNo.Supports;

namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 系统配置管理
/// </summary>
[Dataview(Title = "系统配置管理")]
[QueryIgnores(new string[] { "Value" })]
[DataviewColumn(Name = "Key", Title = "配置KEY")]
[DataviewFormItem(Name = "Key")]
[DataviewColumn(Name = "Type", Title = "配置类型")]
[DataviewFormItem(Name = "Type")]
[DataviewFormItem(Name = "Value", Title = "配置值")]
[DataviewColumn(Name = "Memo", Title = "备注")]
[DataviewFormItem(Name = "Memo")]
public class MkSysConfigDv : SystemConfigEntity
{

}
