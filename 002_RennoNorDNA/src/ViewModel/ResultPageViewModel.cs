using System.Windows;

namespace RennoNor.DNA.ViewModel
{
    /// <summary>
    /// The last page of a wizard, where each device's result shows. It takes no input, so it is
    /// always valid, and it has no header.
    /// </summary>
    public abstract class ResultPageViewModel<T> : WizardPageViewModelBase<T>
    {
        private readonly string _titleKey;
        private readonly string _index;

        protected ResultPageViewModel(T param, string titleKey, string index)
            : base(param)
        {
            _titleKey = titleKey;
            _index = index;
        }

        public override string DisplayName { get { return Application.Current.FindResource(_titleKey).ToString(); } }

        internal override bool IsValid()
        {
            return true;
        }

        public override bool IsVisible { get { return false; } }

        public override bool IsShowHeader { get { return false; } }

        public override bool IsCompleted { get { return false; } }

        public override string CurrentPageIndex { get { return _index; } }
    }
}
