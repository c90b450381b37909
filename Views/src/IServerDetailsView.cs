using System;

namespace Views
{
    public interface IServerDetailsView : IView
    {
        /// <summary>
        /// Plugin whose server details this view edits.
        /// </summary>
        Guid ServerPluginID { get; set; }
    }
}
