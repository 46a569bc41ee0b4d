/*
 * Resolves localized text for XAML and code. As a markup extension it turns its Text key into the
 * string for App.DisplayLanguage, and the static ProvideValue(string) does the same lookup for
 * code such as the string helpers. There is one ResourceManager per language, created on first use
 * from resource sets in this assembly. Every lookup passes the shared _ci culture, so the language
 * is chosen by which manager is used, not by the culture. A key with no entry comes back
 * unchanged. GetNoPhotoName and GetErrorPhotoName pick per-language image file names by the same
 * switch.
 */
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenreMex.Utils.Extensions
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// Lazy builds each language's manager only when that language is first looked up. The
        /// wording constants used here are compile-time values, so declaring them further down is
        /// fine.
        /// </summary>
        private static readonly Lazy<ResourceManager> ResMgrRu = new Lazy<ResourceManager>(
            () => new ResourceManager(RuWording, typeof(TranslateExtension).GetTypeInfo().Assembly));

        private static readonly Lazy<ResourceManager> ResMgrBy = new Lazy<ResourceManager>(
            () => new ResourceManager(ByWording, typeof(TranslateExtension).GetTypeInfo().Assembly));

        private static readonly Lazy<ResourceManager> ResMgrBel = new Lazy<ResourceManager>(
            () => new ResourceManager(BelWording, typeof(TranslateExtension).GetTypeInfo().Assembly));

        private static readonly Lazy<ResourceManager> ResMgrEng = new Lazy<ResourceManager>(
            () => new ResourceManager(EngWording, typeof(TranslateExtension).GetTypeInfo().Assembly));

        private static readonly Lazy<ResourceManager> ResMgrGe = new Lazy<ResourceManager>(
            () => new ResourceManager(GeWording, typeof(TranslateExtension).GetTypeInfo().Assembly));

        private static readonly Lazy<ResourceManager> ResMgrPl = new Lazy<ResourceManager>(
            () => new ResourceManager(PlWording, typeof(TranslateExtension).GetTypeInfo().Assembly));

        private static readonly Lazy<ResourceManager> ResMgrUa = new Lazy<ResourceManager>(
            () => new ResourceManager(UaWording, typeof(TranslateExtension).GetTypeInfo().Assembly));

        private const string RuWording = "ZenreMex.Wording";
        private const string ByWording = "ZenreMex.WordingBy";
        private const string BelWording = "ZenreMex.WordingBel";
        private const string EngWording = "ZenreMex.WordingEn";
        private const string GeWording = "ZenreMex.WordingGe";
        private const string PlWording = "ZenreMex.WordingPl";
        private const string UaWording = "ZenreMex.WordingUA";

        /// <summary>
        /// Static and shared by all instances, and each constructor sets it to the invariant
        /// culture. Before the first instance is built it is null, and GetString then uses the
        /// current UI culture.
        /// </summary>
        private static CultureInfo _ci;
        /// <summary>
        /// The resource key. The ContentProperty attribute lets XAML supply it as element content.
        /// </summary>
        public string Text { get; set; }

        public TranslateExtension()
        {
            _ci = new CultureInfo(string.Empty);
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null key renders as empty text. An empty key also comes back empty, because the
            // static lookup returns null for it and the Text itself is returned instead.
            if (Text == null)
            {
                return string.Empty;
            }
            var translation = ProvideValue(Text);
            return translation ?? Text; //returns the key, which GETS RENDERED TO THE UI
        }

        public static string ProvideValue(string key)
        {
            if (key.IsNullOrEmpty())
            {
                return null;
            }

            string translation = null;

            // An unlisted language leaves translation null, and GetString also returns null for a
            // missing key. In both cases the result falls back to the key.
            switch (App.DisplayLanguage)
            {
                case Language.Russian:
                    translation = ResMgrRu.Value.GetString(key, _ci);
                    break;
                case Language.Belarussian:
                    translation = ResMgrBy.Value.GetString(key, _ci);
                    break;
                case Language.Belaruskaja:
                    translation = ResMgrBel.Value.GetString(key, _ci);
                    break;
                case Language.English:
                    translation = ResMgrEng.Value.GetString(key, _ci);
                    break;
                case Language.Georgian:
                    translation = ResMgrGe.Value.GetString(key, _ci);
                    break;
                case Language.Polish:
                    translation = ResMgrPl.Value.GetString(key, _ci);
                    break;
                case Language.Ukrainian:
                    translation = ResMgrUa.Value.GetString(key, _ci);
                    break;
            }

            return translation ?? key;
        }

        public static string GetNoPhotoName()
        {
            string name;

            // Maps the display language to a per-language image file name. An unlisted language
            // throws ArgumentOutOfRangeException rather than falling back.
            switch (App.DisplayLanguage)
            {
                case Language.Russian:
                    name = "no_photo.png";
                    break;
                case Language.Belarussian:
                    name = "no_photo_by.png";
                    break;
                case Language.Belaruskaja:
                    name = "no_photo_bel.png";
                    break;
                case Language.English:
                    name = "no_photo_en.png";
                    break;
                case Language.Georgian:
                    name = "no_photo_ge.png";
                    break;
                case Language.Polish:
                    name = "no_photo_pl.png";
                    break;
                case Language.Ukrainian:
                    name = "no_photo_ua.png";
                    break;
                default: throw new ArgumentOutOfRangeException();
            }

            return name;
        }

        public static string GetErrorPhotoName()
        {
            string name;

            // Uses the same language mapping as GetNoPhotoName, here for the loading_error image
            // files, and throws for the same unlisted languages.
            switch (App.DisplayLanguage)
            {
                case Language.Russian:
                    name = "loading_error.png";
                    break;
                case Language.Belarussian:
                    name = "loading_error_by.png";
                    break;
                case Language.Belaruskaja:
                    name = "loading_error_bel.png";
                    break;
                case Language.English:
                    name = "loading_error_en.png";
                    break;
                case Language.Georgian:
                    name = "loading_error_ge.png";
                    break;
                case Language.Polish:
                    name = "loading_error_pl.png";
                    break;
                case Language.Ukrainian:
                    name = "loading_error_ua.png";
                    break;
                default: throw new ArgumentOutOfRangeException();
            }

            return name;
        }
    }
}
