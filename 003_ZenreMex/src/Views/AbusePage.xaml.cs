/*
 * Builds the complaint page: the constructor loads the XAML, puts a panel template into each
 * optional-panel trigger, then binds the given view model. Two tap handlers move focus onto
 * pickers, the second by walking the layout of the panel now shown.
 */
namespace ZenreMex.Views {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Bravetec.Common.Core.Entities;
  using Xamarin.Forms;
  using Xamarin.Forms.Xaml;

  using ZenreMex.ViewModel;

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class AbusePage : BaseContentPage {

    public AbusePage(AbusePageViewModel pageViewModel) : base() {
      this.InitializeComponent();
      // Must follow InitializeComponent, which creates OptionalView and its style triggers, and
      // precede setting BindingContext.
      SetOptionalPanels();
      MViewModel = pageViewModel;
      BindingContext = MViewModel;
    }

    /// <summary>
    /// The XAML triggers of OptionalView only hold placeholders: each gets the panel its
    /// complaint type asks for, before the bindings first pick one.
    /// </summary>
    private void SetOptionalPanels() {
      // The Size, Phone and Other templates are built once, here; the Price entry builds a new
      // loader on every call.
      var panels = new Dictionary<AbuseType, Func<object>> {
        [AbuseType.Default] = EmptyOptionalTemplate.CreateContent,
        [AbuseType.NonActual] = NonActualOptionalTemplate.CreateContent,
        [AbuseType.VkNonActual] = NonActualOptionalTemplate.CreateContent,
        [AbuseType.Rent] = RentOptionalTemplate.CreateContent,
        [AbuseType.VkRent] = RentOptionalTemplate.CreateContent,
        [AbuseType.Agency] = LoadAgentDescriptionTemplate,
        [AbuseType.VkAgency] = LoadAgentDescriptionTemplate,
        [AbuseType.Price] = () => new PriceTemplateLoader { parentValues = new object[] { this } }.LoadDataTemplate(),
        [AbuseType.Size] = CreateSizeTemplate().CreateContent,
        [AbuseType.Phone] = CreatePhoneNumberTemplate().CreateContent,
        [AbuseType.Other] = CreateAbuseOtherTemplate().CreateContent,
        [AbuseType.VkOther] = CreateAbuseOtherTemplate().CreateContent,
      };
      foreach (var trigger in this.OptionalView.Style.Triggers.OfType<DataTrigger>()) {
        // A trigger value that is not an AbuseType name makes Parse throw, and a type with no
        // entry above makes the lookup throw.
        var type = (AbuseType)Enum.Parse(typeof(AbuseType), trigger.Value.ToString());
        trigger.Setters[0].Value = new ControlTemplate(panels[type]);
      }
    }

    private void AbuseTypePickerTapped(object sender, EventArgs e) {
      this.AbuseTypePicker.Focus();
    }

    private void SizePickerTapped(object sender, EventArgs e) {
      var content = this.FindByName<ContentView>("OptionalView");
      if(content == null) return;
      // Expects the panel's first child to be a StackLayout whose second child is a StackLayout
      // holding the Picker first; any other shape returns without focusing.
      if((content.Children.First() as StackLayout)?.Children[1] is not StackLayout stackLayout) return;
      var picker = stackLayout.Children.First() as Picker;
      picker?.Focus();
    }
  }
}
