// Stand-in for Binwell.Controls.FastGrid (not served by the registry): the base of a grid cell.
// The cell builds its view once (InitializeCell) and fills it for each item it is bound to
// (SetupCell); isRecycled tells that the cell showed another item before.
using Xamarin.Forms;

namespace Binwell.Controls.FastGrid
{
    public abstract class FastGridCell : ContentView
    {
        private bool _isInitialized;
        private bool _wasBound;

        /// <summary>
        /// The cell's view, built by InitializeCell.
        /// </summary>
        public View View
        {
            get => Content;
            set => Content = value;
        }

        protected abstract void InitializeCell();

        protected abstract void SetupCell(bool isRecycled);

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!_isInitialized)
            {
                _isInitialized = true;
                InitializeCell();
            }

            SetupCell(_wasBound);
            _wasBound |= BindingContext != null;
        }
    }
}
