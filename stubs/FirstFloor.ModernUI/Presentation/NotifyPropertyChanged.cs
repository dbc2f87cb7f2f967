// Stand-in for FirstFloor.ModernUI (not available here): holds only what this code base calls,
// written from its callers.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for a property name.
    /// </summary>
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// The lambda form, called as <c>this.OnPropertyChanged(o => o.Member)</c>: raises the change of the
    /// property that the lambda reads, through the class's own OnPropertyChanged.
    /// </summary>
    public static class NotifyPropertyChangedExtensions
    {
        public static void OnPropertyChanged<T, TProperty>(this T source, Expression<Func<T, TProperty>> property)
            where T : NotifyPropertyChanged
        {
            source.OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }
}
