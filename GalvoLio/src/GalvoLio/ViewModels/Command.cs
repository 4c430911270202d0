/*
 * Two ICommand wrappers around a delegate: Command runs a parameterless Action and ignores the
 * parameter, while Command<T> casts the parameter to T and passes it on. Both always report
 * CanExecute as true and store no CanExecuteChanged subscribers, so a bound control is never
 * disabled. A null callback makes Execute do nothing.
 */
using System;
using System.Windows.Input;

namespace GalvoLio.ViewModels
{
    /// <summary>
    /// Default command; we will never disable Commands.
    /// </summary>
    public class Command : ICommand
    {
        protected Action callback;
        public Command(Action callback)
        {
            this.callback = callback;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
            }

            remove
            {
            }
        }

        public void Execute(object parameter)
        {
            if (callback != null)
                callback();
        }
    }

    public class Command<T> : ICommand
    {
        protected Action<T> callback;
        public Command(Action<T> callback)
        {
            this.callback = callback;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
            }

            remove
            {
            }
        }

        public void Execute(object parameter)
        {
            // The parameter must be a T; a null parameter works only when T is a reference or
            // nullable type.
            if (callback != null)
                callback((T)parameter);
        }
    }
}
