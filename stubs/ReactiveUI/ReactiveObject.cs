// Stand-in for ReactiveUI's ReactiveObject: an INotifyPropertyChanged base raising by name.
using System.ComponentModel;

namespace ReactiveUI
{
    public class ReactiveObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void raisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
