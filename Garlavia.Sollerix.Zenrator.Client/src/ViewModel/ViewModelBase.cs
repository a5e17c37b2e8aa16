using System;
using System.ComponentModel;
using log4net;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    /// <summary>
    /// Base of the view models: a logger, a display name, a parent, property change notification,
    /// disposal, and the settings helpers that keep values in tSystemSettings.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        protected ILog _logger;
        private ViewModelBase _parentVM;

        protected ViewModelBase(ILog log)
        {
            _logger = log;
        }

        public ILog Logger
        {
            get { return _logger; }
        }

        public virtual string DisplayName { get; set; }

        public virtual ViewModelBase ParentVM
        {
            get { return _parentVM; }
            set { _parentVM = value; }
        }

        /// <summary>
        /// Called by a child to tell its parent that one of its properties changed.
        /// </summary>
        public virtual void ChildPropertyChanged(string property)
        {
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public because view models raise it on other instances (e.g. a sensor on its parameters).
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Settings

        public bool SettingExists(string key)
        {
            return SystemSettingsRepository.DoesKeyExist(key);
        }

        public string GetSettingFromDB(string key)
        {
            return SystemSettingsRepository.GetKeyValue(key);
        }

        /// <summary>
        /// Stored as text, so that it reads back through Parse (bool, int, double, enum names).
        /// </summary>
        public void SaveSettingToDB(string key, object value)
        {
            SystemSettingsRepository.SaveKeyValPair(key, value == null ? null : value.ToString());
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// Derived classes release their timers, handlers and children here.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        #endregion
    }
}
