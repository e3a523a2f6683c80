/*
 * Request data naming a receiver type key and optional receiver ids. The keys match the
 * MessageReceiver keys "MEMBER" and "ROLE".
 */
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Message.Data
{

    public class ReceiverDataVo
    {
        /// <summary>
        /// 处理人类型{MEMBER=系统成员,ROLE=系统角色}
        /// </summary>
        [Required(ErrorMessage = "处理人类型不能为空!")]
        public string Type { get; set; } = string.Empty;

        /// <summary>
        /// 指定处理人Ids
        /// </summary>
        public List<long>? RecIds { get; set; } = null;
    }
}
