/*
 * Declares an empty class with no properties of its own.
 */
namespace BelraNo.Ms.Data.Vos;

public class MaterialSaveVo
{
}
