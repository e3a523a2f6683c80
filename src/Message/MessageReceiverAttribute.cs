/*
 * Marks a receiver class with a required description and an optional key.
 */
namespace BelraNo.Ms.Message;

[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class MessageReceiverAttribute : Attribute
{
    /// <summary>
    /// 说明
    /// </summary>
    public required string Desc { get; set; }

    /// <summary>
    /// 类型关键字(覆盖实现类名的默认key)
    /// </summary>
    public string? Key { get; set; }
}
