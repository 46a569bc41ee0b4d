/*
 * Derives from FlatCell through an empty constructor, adding no members or behavior of its own.
 */
using Binwell.Controls.FastGrid;
using FFImageLoading.Work;
using ZenreMex.Interfaces;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace ZenreMex.FastGrid
{
    public class FavoriteFlatCell : FlatCell
    {
        public FavoriteFlatCell()
        {
            
        }
    }
}
