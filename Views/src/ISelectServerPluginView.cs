using System;
using System.Collections.Generic;

namespace Views
{
    public interface ISelectServerPluginView : IView
    {
        Dictionary<Guid, String> AvailableServerPlugins { get; set; }
        /// <summary>
        /// Chosen key from AvailableServerPlugins.
        /// </summary>
        Guid SelectedServerPluginID { get; set; }
    }
}
