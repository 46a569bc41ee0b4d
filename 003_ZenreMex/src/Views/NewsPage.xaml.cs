using Xamarin.Forms.Xaml;
using ZenreMex.ViewModel;

namespace ZenreMex.Views
{
    /// <summary>
    /// The project's news and the answers to the user's complaints, newest first.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsPage : BaseContentPage
    {
        public NewsPage() : base(null, false)
        {
            InitializeComponent();

            BindingContext = MViewModel = new NewsPageViewModel();
        }
    }
}
