/*
 * Declares an empty class with no fields or methods, holding no data.
 */
namespace BelraNo.AppStatistics.AppMs.SingleApp.Vos
{
    public class MaterialSaveVO
    {
    }
}
