using System;
using System.ComponentModel;
using System.Linq.Expressions;
using GalvoLio.DataModel;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// Base of the view models and of the data model classes they bind to: keeps the shared
    /// application state and raises PropertyChanged.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        protected ApplicationState _appstate;

        public ViewModelBase(ApplicationState appstate)
        {
            _appstate = appstate;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Takes the name from a property expression, e.g. () => Image gives "Image".
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        protected void OnPropChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
