/*
 * Code-behind for the FAQ page, where tapping a question shows or hides its answer. The
 * constructor loads the XAML and binds a plain BaseViewModel. Each tap handler flips the
 * visibility of its answer label(s), then sets its arrow's rotation from the new state: 270 when
 * shown, 90 when hidden.
 */
using System;
using ZenreMex.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZenreMex.ViewModel;

namespace ZenreMex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FaqPage : BaseContentPage
    {
        public FaqPage() : base(null, false)
        {
            InitializeComponent();

#pragma warning disable CS0618 // Type or member is obsolete
            BindingContext = MViewModel = new BaseViewModel();
#pragma warning restore CS0618 // Type or member is obsolete
        }

        void PushesTapped(object sender, System.EventArgs e)
        {
            // Switch the 'IsVisible' property on the Expanded Label
            // Change the Rotation of the Arrow
            this.PushesExpandedLabel1.IsVisible = !this.PushesExpandedLabel1.IsVisible;
            this.PushesExpandedLabel2.IsVisible = !this.PushesExpandedLabel2.IsVisible;
            this.PushesExpandedLabel3.IsVisible = !this.PushesExpandedLabel3.IsVisible;
            // Rotation follows only the first label; the three labels stay in step only if they
            // start with the same visibility.
            this.PushesArrow.Rotation = this.PushesExpandedLabel1.IsVisible ? 270 : 90;
        }

        void AddingTapped(object sender, System.EventArgs e)
        {
            this.AddingExpandedLabel.IsVisible = !this.AddingExpandedLabel.IsVisible;
            this.AddingArrow.Rotation = this.AddingExpandedLabel.IsVisible ? 270 : 90;
        }

        void GamblerTapped(object sender, System.EventArgs e)
        {
            this.GamblerExpandedLabel.IsVisible = !this.GamblerExpandedLabel.IsVisible;
            this.GamblerArrow.Rotation = this.GamblerExpandedLabel.IsVisible ? 270 : 90;
        }

        void AgencyTapped(object sender, System.EventArgs e)
        {
            this.AgencyExpandedLabel.IsVisible = !this.AgencyExpandedLabel.IsVisible;
            this.AgencyArrow.Rotation = this.AgencyExpandedLabel.IsVisible ? 270 : 90;
        }
    }
}
