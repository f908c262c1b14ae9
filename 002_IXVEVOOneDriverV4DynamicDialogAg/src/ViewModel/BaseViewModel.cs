/*
 * Base for view models: a derived class calls OnPropertyChanged with a property's name, which
 * raises PropertyChanged for bound views, and does nothing when there are no subscribers.
 */
namespace IXVEVO.OneDriver.V4.DynamicDialogAgent.ViewModel
{
    using System.ComponentModel;

    /// <summary>
    /// Tells the views when a property changes.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
