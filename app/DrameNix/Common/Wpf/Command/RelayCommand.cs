/*
 * Prism DelegateCommand variants, with and without a parameter, whose CanExecuteChanged
 * subscribers are attached to WPF's CommandManager.RequerySuggested instead of the base event.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Prism.Commands;

namespace DrameNix.Common.Wpf.Command
{
    public class RelayCommand : DelegateCommand
    {
        public RelayCommand(Action methodToExecute, Func<bool> canExecuteEvaluator)
            : base(methodToExecute, canExecuteEvaluator)
        {
            
        }

        public RelayCommand(Action methodToExecute)
            : base(methodToExecute)
        {
            
        }

        /// <summary>
        /// Subscribers are called whenever CommandManager suggests a requery, which WPF does after
        /// input and focus changes, so CanExecute is read again without the view model raising
        /// anything.
        /// </summary>
        public override event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
    
    public class RelayCommand<T> : DelegateCommand<T>
    {
        public RelayCommand(Action<T> methodToExecute, Func<T, bool> canExecuteEvaluator)
            : base(methodToExecute, canExecuteEvaluator)
        {
            
        }

        public RelayCommand(Action<T> methodToExecute)
            : base(methodToExecute)
        {
            
        }

        public override event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
