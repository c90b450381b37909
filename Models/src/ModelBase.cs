using System.ComponentModel;

namespace Models
{
    /// <summary>
    /// Provides the basic functionalities for all models.
    /// </summary>
    public abstract class ModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// The implementation of PropertyChangedEventHandler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event for the given property name.
        /// Nothing is raised when the name is null or empty or no handler is attached.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // An empty name is skipped, so this method cannot signal that every property changed,
            // which bindings would otherwise read an empty name as.
            if (string.IsNullOrEmpty(propertyName) || PropertyChanged == null)
                return;
            // The name is not checked against real properties, so callers must pass the exact
            // property name for bindings to refresh.
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
