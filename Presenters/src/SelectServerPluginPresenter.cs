using System;
using Views;
using Services;

namespace Presenters
{
    /// <summary>
    /// This is the presenter class for the select server plugin view. Holds all buisness logic required for
    /// displaying and validating a <see cref="ISelectServerPluginView"/>
    /// </summary>
    public class SelectServerPluginPresenter : PresenterBase<ISelectServerPluginView>
    {
        #region Constructors

        /// <summary>
        /// Instantiates a new instance of the select server plugin view with the given view.
        /// <see cref="RegisterServerPluginWindow"/>
        /// </summary>
        /// <param name="view">A <see cref="ISelectServerPluginView"/> to be associated to the presenter</param>
        public SelectServerPluginPresenter(ISelectServerPluginView view)
            : base(view) {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the available plugins on the view.
        /// <see cref="RegisterServerPluginWindow"/>
        /// </summary>
        public void LoadPlugins() {
            //Just set the server list
            View.AvailableServerPlugins = ServersService.GetServerPluginList();
        }


        /// <summary>
        /// Validates whether a valid plugin has been selected
        /// </summary>
        /// <returns>True if valid or otherwise false</returns>
        public bool Validate() {
            bool ret = false;
            // Guid.Empty means no plugin has been chosen, since it is the value the list never
            // offers as a real plugin.
            if (View.SelectedServerPluginID != Guid.Empty) {
                ret = true;
            } else {
                // The error is shown here so callers only need the boolean result to decide
                // whether to continue.
                ViewManager.ViewFactory.DisplayError("Please select a server plugin to continue", "Select Plugin");
            }

            // Returns false whenever no plugin is selected, after the user has been told why.
            return ret;
        }

        #endregion
    }
}
