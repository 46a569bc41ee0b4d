namespace ZenreMex.Controls
{
    /// <summary>
    /// The check box with its caption that the report page's price panel uses; the same control
    /// as FlattyCheckBox (Text, IsChecked both ways, Color).
    /// </summary>
    public class BravetecCheckBox : FlattyCheckBox
    {
    }
}
