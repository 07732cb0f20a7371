/*
 * Runs a supplied action on each execution and counts the executions; it reports it can execute
 * only while that count stays below ProSante_BD.getCount().
 */
using DataAccess;
using System;
using System.Windows.Input;

namespace lansara.Pages
{
    public class LoadMoreDataCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        private readonly Action _execute;
        private int _numOfLoadMore;


        public LoadMoreDataCommand(Action execute)
        {
            _execute = execute;
        }


        public bool CanExecute(object parameter)
        {
            return _numOfLoadMore < ProSante_BD.getCount();
        }

        public void Execute(object parameter)
        {
            // Counting before invoking means a CanExecute check made inside the action already
            // sees this run.
            _numOfLoadMore++;
            _execute.Invoke();
        }
    }


}
