/*
 * Lists the material kinds for uploads: image 1, video 2 and document 4.
 */
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Ms.Data.Enums
{
    public enum MaterialTypeEnum
    {
        [Display(Name = "图片")]
        IMAGE = 1,

        [Display(Name = "视频")]
        VIDEO = 2,
        [Display(Name = "文档")]
        DOC =4
    }
}
