namespace ZenreMex.Views {
  using System;
  using System.Linq;
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;

  using ZenreMex.ViewModel;

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class AbusePage : BaseContentPage {

    public AbusePage(AbusePageViewModel pageViewModel) : base() {
      this.InitializeComponent();
      // Set before BindingContext so the bindings resolve against the supplied view model.
      MViewModel = pageViewModel;
      BindingContext = MViewModel;
    }

    /// <summary>
    /// Tapping the label opens the picker by focusing it.
    /// </summary>
    private void AbuseTypePickerTapped(object sender, EventArgs e) {
      this.AbuseTypePicker.Focus();
    }

    private void SizePickerTapped(object sender, EventArgs e) {
      var content = this.FindByName<ContentView>("OptionalView");
      if(content == null) return;
      // Assumes the optional view's first child is a StackLayout whose second child is a
      // StackLayout holding the picker first; any other layout makes the tap do nothing.
      if((content.Children.First() as StackLayout)?.Children[1] is not StackLayout stackLayout) return;
      var picker = stackLayout.Children.First() as Picker;
      picker?.Focus();
    }
  }
}
