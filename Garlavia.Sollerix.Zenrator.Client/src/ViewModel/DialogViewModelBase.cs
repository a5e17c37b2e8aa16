/*
 * Abstract base for dialog view models that passes a logger to ViewModelBase and gates OK through
 * CanOk, which returns the overridable OnOk flag (true by default).
 */
using System.Windows;
using System.Windows.Input;
using log4net;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public abstract class DialogViewModelBase : ViewModelBase
    {
        public DialogViewModelBase(ILog log) : base(log)
        {
        }

        public ICommand OkCommand { get; set; }

        protected virtual bool OnOk
        {
            get { return true; }
        }

        public virtual void DialogClosing()
        {
        }

        /// <summary>
        /// The parameter is not used; only OnOk decides the result.
        /// </summary>
        public bool CanOk(object o)
        {
            return OnOk;
        }  
    }
}
