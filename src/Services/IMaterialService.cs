using BelraNo.Ms.Data.Enums;
using BelraNo.Supports;

namespace BelraNo.Ms.Services;

/// <summary>
/// Stores a file as material in the given group and returns the storage result.
/// </summary>
public interface IMaterialService
{
    /// <summary>
    /// 素材上传
    /// </summary>
    /// <param name="groupId"></param>
    /// <param name="type"></param>
    /// <param name="stream"></param>
    /// <param name="fileName"></param>
    /// <param name="fileSize"></param>
    /// <param name="isSaveRawFileName">是否保存原始文件名</param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    Task<StorageResult> Upload(long groupId, MaterialTypeEnum type, Stream stream, string fileName, long fileSize, bool isSaveRawFileName = false);

}
