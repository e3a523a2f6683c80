/*
 * Stores member to-do items and updates their status. When a new to-do lists related members, it
 * sends them a message titled with the owning member's account name and the to-do intro.
 */
using BelraNo.Authorization;
using BelraNo.DependencyInjection;
using BelraNo.Ms.Data.Entitys;
using BelraNo.Ms.Data.Enums;
using BelraNo.Ms.Message;
using SqlSugar;

namespace BelraNo.Ms.Services
{
    public class MsMemberTodoServiceImpl : IMsMemberTodoService, IScoped, IPrivateDependency
    {
        private readonly IAuthenticationServiceProvider AuthenticationServiceProvider;
        public IMessageService MessageService { get; set; }
        public ISqlSugarClient DbClient { get; set; }
        public MsMemberTodoServiceImpl(
            IMessageService messageService,
            IAuthenticationServiceProvider authenticationServiceProvider,
            ISqlSugarClient dbClient)
        {
            MessageService = messageService;
            AuthenticationServiceProvider = authenticationServiceProvider;
            DbClient = dbClient;
        }

        /// <summary>
        /// 创建待办事项
        /// </summary>
        /// <param name="todo"></param>
        /// <returns></returns>
        public async Task Create(MsMemberTodoEntity todo)
        {

            //创建代办
            var todoId = await DbClient.Insertable(todo).AutoExecuteReturnRecIdAsync();
            await AuthenticationServiceProvider.GetAuthUserIdAsync();

            //发送消息
            if (todo.RelatedMemberIds?.Count > 0)
            {
                //发送人信息
                var memberInfo = await DbClient.Queryable<MsAccount>().Where(it => it.Id == todo.MemberId).FirstAsync();
                // The to-do's MemberId is looked up in the account table, and that account name
                // becomes the message title prefix.
                var memberName = memberInfo.Account;
                // Recipients are the related member ids. The body falls back to the intro when
                // content is null, and the new record id ties the message to this to-do.
                await MessageService.SendMessage("Todo", ["MS"], memberName + "->" + todo.Intro, todo.Content ?? todo.Intro, todo.RelatedMemberIds, todo.Creator, todoId);
            }
        }

        /// <summary>
        /// 修改待办事项状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task ModifyStatus(long id, MsTodoStatusEnum status)
        {
            // A missing id throws a plain Exception before any update runs.
            var todo = await DbClient.Queryable<MsMemberTodoEntity>()
                .FirstAsync(it => it.Id == id)
                ?? throw new Exception("待办事项不存在");

            // Only the Status column is written.
            await this.DbClient.Updateable<MsMemberTodoEntity>()
                .SetColumns(it => it.Status == status)
                .Where(it => it.Id == id)
                .ExecuteCommandAsync();
        }


    }
}
