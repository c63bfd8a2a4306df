// Stand-in for the DevExpress MVVM view model base: a Parameter handed to the view model.
namespace DevExpress.Mvvm
{
    public abstract class ViewModelBase
    {
        private object parameter;

        public object Parameter
        {
            get { return parameter; }
            set
            {
                parameter = value;
                OnParameterChanged(value);
            }
        }

        protected virtual void OnParameterChanged(object parameter)
        {
        }
    }
}
