using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Enums;

namespace BelraNo.Ms.Services;

public interface IMsMemberTodoService
{
  Task Create(MsMemberTodoEntity todo);

  /// <summary>
  /// Only the status is changed; the to-do is found by its id.
  /// </summary>
  Task ModifyStatus(long id, MsTodoStatusEnum status);
}
