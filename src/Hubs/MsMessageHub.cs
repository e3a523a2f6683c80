using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
namespace BelraNo.Ms.Hubs
{
    /// <summary>
    /// Clients must register a handler named "Notification"; each listed user receives an object
    /// with messageId, sender and title fields.
    /// </summary>
    public class MsMessageHub : Hub
    {
        /// <summary>
        /// 发布到指定人
        /// </summary>
        /// <param name="userList"></param>
        /// <param name="messageId"></param>
        /// <param name="sender"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public async Task Notification(List<string> userList, string messageId, string sender, string title)
        {
            // Notification 为客户端的回调函数的名称
            await Clients.Users(userList).SendAsync("Notification", new { messageId = messageId, sender = sender, title = title }); // Send a message to the user
        }
    }
}
