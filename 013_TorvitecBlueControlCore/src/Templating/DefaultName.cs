/*
 * Builds a default template name: the menu concept's device title, a space, then the creation time
 * formatted for the user.
 */
using System;
using System.Globalization;
using Torvitec.App.Core.Calendar;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Templating
{
    public static class DefaultName
    {
        public static string ForMenuConcept(MenuConcept menuConcept, DateTimeOffset created)
        {
            Guard.NotNull(menuConcept, nameof(menuConcept));

            string title = MenuConceptIndex.DeviceNameFor(menuConcept.Control, menuConcept.Engine, true, " ");
            // The offset is converted to local time first; "g" is the current culture's short date
            // plus short time pattern.
            string creationDate = created.ToLocalTime().ToString("g", DateTimeFormatInfo.CurrentInfo);
            return $"{title} {creationDate}";
        }
    }
}
