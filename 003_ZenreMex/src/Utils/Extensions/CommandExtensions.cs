/*
 * Lets any ICommand ask for a CanExecute refresh; only Xamarin.Forms Command instances react, and
 * any other command is left alone.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenreMex.Utils.Extensions
{
    public static class CommandExtensions
    {
        public static void ChangeCanExecute(this ICommand command)
        {
            (command as Command)?.ChangeCanExecute();
        }
    }
}
