// Stand-in for the host's bindable record: sets a backing field and raises PropertyChanged when it changes.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IDEA.MVVM;

public abstract record BindableRecordBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        return true;
    }
}
