/*
 * Describes a permission point sent to the application side: an action code, name, type, request
 * URL and two need flags whose meanings come from Permission. It also carries nested child actions
 * and linked menu items.
 */
#nullable disable

using System.Collections.Generic;

namespace BelraNo.Ms.Data.Entitys
{
    public partial class AppPermissionPoint
    {

        /// <summary>
        /// Both collections start as empty HashSets, so they can be enumerated without null checks.
        /// IsModuleNeed and IsPortNeed are strings, not bools.
        /// </summary>
        public AppPermissionPoint()
        {
            Actions = new HashSet<AppPermissionPoint>();
            AppMenuItems = new HashSet<AppMenuItem>();
        }

        /// <inheritdoc cref="Permission.ActionCode" />
        public string ActionCode { get; set; }
        /// <inheritdoc cref="Permission.Name" />
        public string ActionName { get; set; }

        /// <inheritdoc cref="Permission.Type" />
        public int ActionType { get; set; }

        /// <inheritdoc cref="Permission.IsModuleNeed" />
        public string IsModuleNeed { get; set; }
        /// <inheritdoc cref="Permission.IsPortNeed" />
        public string IsPortNeed { get; set; }


        /// <inheritdoc cref="Permission.RequestUrl" />
        public string RequestUrl { get; set; }


        public IEnumerable<AppPermissionPoint> Actions { get; set; }
        public IEnumerable<AppMenuItem> AppMenuItems { get; set; }

    }
}
