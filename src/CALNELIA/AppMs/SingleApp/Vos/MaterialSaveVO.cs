/*
 * Declares a class that has no fields or properties, only a public parameterless constructor.
 */
using System.ComponentModel.DataAnnotations;
using Mapster;
using static System.Net.Mime.MediaTypeNames;

namespace CALNELIA.AppMs.SingleApp.Vos
{
    
    public class MaterialSaveVO
    {
        public MaterialSaveVO() { 
        
        }

    }
}
