// Stand-in for Caliburn.Micro's screen life cycle: IActivate, IDeactivate, IScreen and Screen.
using System.ComponentModel;

namespace Caliburn.Micro
{
    public interface IActivate
    {
        bool IsActive { get; }

        void Activate();
    }

    public interface IDeactivate
    {
        void Deactivate(bool close);
    }

    public interface IScreen : IActivate, IDeactivate, INotifyPropertyChanged
    {
        string DisplayName { get; set; }
    }

    /// <summary>
    /// The first activation initializes the screen once (OnInitialize), every activation of an
    /// inactive screen runs OnActivate, and deactivating an active one runs OnDeactivate.
    /// </summary>
    public class Screen : PropertyChangedBase, IScreen
    {
        private string displayName;
        private bool isActive;

        public virtual string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                NotifyOfPropertyChange("DisplayName");
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            private set
            {
                isActive = value;
                NotifyOfPropertyChange("IsActive");
            }
        }

        public bool IsInitialized { get; private set; }

        public void Activate()
        {
            if (IsActive) return;
            if (!IsInitialized)
            {
                IsInitialized = true;
                OnInitialize();
            }
            IsActive = true;
            OnActivate();
        }

        public void Deactivate(bool close)
        {
            if (!IsActive) return;
            IsActive = false;
            OnDeactivate(close);
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }
    }
}
