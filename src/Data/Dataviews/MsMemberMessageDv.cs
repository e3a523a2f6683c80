using BelraNo.Dataview;
using BelraNo.Ms.Data.Entitys;
using System;

namespace BelraNo.Ms.Data.Dataviews
{

    /// <summary>
    /// Each member message row is joined to its message to pick up the title and type.
    /// </summary>
    [Dataview(Title = "成员消息", Alias = "mm")]
    [LeftJoin<MsMessageEntity>(Alias = "m",Expr = "m.Id==mm.MessageId")]
    public class MsMemberMessageDv: MsMemberMessageEntity
    {
        [JoinColumn(Alias = "m",Name = nameof(MsMessageEntity.Title))]
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Message type, as the message's type column stores it ("Message", "Todo").
        /// </summary>
        [JoinColumn(Alias = "m", Name = nameof(MsMessageEntity.Type))]
        public string Type { get; set; } = string.Empty;
    }
}
