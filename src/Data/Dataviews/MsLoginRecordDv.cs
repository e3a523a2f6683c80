using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
namespace BelraNo.Ms.Data.Dataviews;

/// <summary>
/// 登陆日志
/// </summary>
[Dataview(Title = "登陆日志")]
public class MsLoginRecordDv : LoginRecord
{

}
