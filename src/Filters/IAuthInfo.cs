namespace BelraNo.Ms.Filters
{
    /// <summary>
    /// 接口：创建人数据过滤
    /// </summary>
    public interface ICreatorDataFilter
    {
        /// <summary>
        /// 创建人账户ID
        /// </summary>
        long? Creator { get; set; }
    }
    /// <summary>
    /// 接口：成员数据过滤
    /// </summary>
    public interface IMemberDataFilter
    {
        /// <summary>
        /// 账户ID
        /// </summary>
        long AccountId { get; set; }
    }

}
