/*
 * Chooses the map pin image and drawing order for a listing. GetPinIcon builds a bundle file name
 * from a colour word, a size digit and an optional screen-size suffix, and GetZindex ranks pins so
 * liked ones get the highest value and Zashkvared ones the lowest.
 */
using ZenreMex.Entities;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace ZenreMex.Utils.Extensions
{
    public static class FlatExtension
    {
        public static BitmapDescriptor GetPinIcon(this FlatMobile flatMobile)
        {
            var color = string.Empty;
            string size = null;
            // size stays null for liked listings and adds nothing to the name, giving liked.png or
            // liked_small.png.
            if (flatMobile.IsLiked)
            {
                color = "liked";
            }
            else
            {
                // A size outside 0–4 adds no digit.
                switch (flatMobile.Size)
                {
                    case 0:
                        size = "0";
                        break;
                    case 1:
                        size = "1";
                        break;
                    case 2:
                        size = "2";
                        break;
                    case 3:
                        size = "3";
                        break;
                    case 4:
                        size = "4";
                        break;
                    default:
                        size = string.Empty;
                        break;
                }

                // Viewed listings turn gray unless Zashkvared, and a Zashkvared listing always
                // reaches the switch. A Zashkvar value outside 0–5 leaves color empty, giving a
                // name such as 3.png.
                if (flatMobile.Viewed && !flatMobile.Zashkvared)
                {
                    color = "gray";
                }
                else
                {
                    switch (flatMobile.Zashkvar)
                    {
                        case 0:
                            color = "green";
                            break;
                        case 1:
                        case 2:
                            color = "yellow";
                            break;
                        case 3:
                        case 4:
                            color = "orange";
                            break;
                        case 5:
                            // Only a Zashkvared listing at level 5 loses its size digit, giving
                            // agent.png plus any suffix.
                            if (flatMobile.Zashkvared)
                            {
                                color = "agent";
                                size = string.Empty;
                            }
                            else
                            {
                                color = "orange";
                            }

                            break;
                    }
                }
            }

            // The suffix applies only on Android: small screens get _small, medium-screen tablets
            // _medium, and null adds nothing. Example: size 2, Zashkvar 1 on a small Android
            // screen gives yellow2_small.png.
            var screenSize = App.IsAndroid && App.IsSmallScreen
                ? "_small"
                : App.IsAndroid && Device.Idiom == TargetIdiom.Tablet && App.IsMediumScreen
                    ? "_medium"
                    : null;

            return BitmapDescriptorFactory.FromBundle(color + size + screenSize + ".png");
        }

        public static int GetZindex(this FlatMobile flatMobile)
        {
            // Zashkvared outranks liked, so a liked Zashkvared listing still gets 1. Otherwise a
            // lower Zashkvar gives a higher value, from 6 at 0 down to 1 at 5, above 5 or below 0.
            if (flatMobile.Zashkvared)
            {
                return 1;
            }

            if (flatMobile.IsLiked)
            {
                return 7;
            }

            switch (flatMobile.Zashkvar)
            {
                case 0: return 6;
                case 1: return 5;
                case 2: return 4;
                case 3: return 3;
                case 4: return 2;
                default: return 1;
            }
        }
    }
}
