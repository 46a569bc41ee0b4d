/*
 * Translates one text through Google's translate endpoint with a GET request. The Language values
 * become lower-case codes, the text is escaped into the query string, and the reply is unpacked
 * one way on Android and another way elsewhere. Belarussian and Belaruskaja both map to be, and
 * any language not listed leaves its code empty in the query. A failed request or parse is written
 * to the console and gives null.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenreMex.Helpers
{
    public class GoogleTranslateHelper
    {
        /// <summary>
        /// Google's translate host; the launcher and the tests point it at the server replacement.
        /// </summary>
        public static string Url { get; set; } = "https://translate.googleapis.com/";

        public static async Task<string> TranslateText(Bravetec.Common.Core.Entities.Language sourceLanguage, Bravetec.Common.Core.Entities.Language targetLanguage, string text)
        {
            var sourceLanguageCode = string.Empty;
            var targetLanguageCode = string.Empty;

            switch (sourceLanguage)
            {
                case Bravetec.Common.Core.Entities.Language.Polish:
                    sourceLanguageCode = "pl";
                    break;
                case Bravetec.Common.Core.Entities.Language.Russian:
                    sourceLanguageCode = "ru";
                    break;
                case Bravetec.Common.Core.Entities.Language.English:
                    sourceLanguageCode = "en";
                    break;
				case Bravetec.Common.Core.Entities.Language.Georgian:
					sourceLanguageCode = "ka";
					break;
				// Both enum values fall through to the same code, be. The target switch below does
				// the same.
				case Bravetec.Common.Core.Entities.Language.Belarussian:
				case Bravetec.Common.Core.Entities.Language.Belaruskaja:
					sourceLanguageCode = "be";
                    break;
                case Bravetec.Common.Core.Entities.Language.Ukrainian:
                    sourceLanguageCode = "uk";
                    break;
            }

            switch (targetLanguage)
            {
                case Bravetec.Common.Core.Entities.Language.Polish:
                    targetLanguageCode = "pl";
                    break;
                case Bravetec.Common.Core.Entities.Language.Russian:
                    targetLanguageCode = "ru";
                    break;
                case Bravetec.Common.Core.Entities.Language.English:
                    targetLanguageCode = "en";
                    break;
				case Bravetec.Common.Core.Entities.Language.Georgian:
					targetLanguageCode = "ka";
					break;
				case Bravetec.Common.Core.Entities.Language.Belarussian:
				case Bravetec.Common.Core.Entities.Language.Belaruskaja:
					targetLanguageCode = "be";
                    break;
                case Bravetec.Common.Core.Entities.Language.Ukrainian:
                    targetLanguageCode = "uk";
                    break;
            }

            // Url is joined to the path with no separator, so it must end in a slash.
            // EscapeDataString percent-encodes the text, so a b&c goes out as a%20b%26c.
            var url = $"{Url}translate_a/t?client=gtx&sl={sourceLanguageCode}&tl={targetLanguageCode}&dt=t&q={Uri.EscapeDataString(text)}";

            try
            {
	            var result = await Web.WebRequestsProcessor.MakeGetRequest(url);


	            // On Android the reply is deserialized as untyped JSON and its first element is
	            // returned as text.
	            if (App.IsAndroid)
	            {
		            dynamic json = JsonConvert.DeserializeObject(result);
		            return (json[0]).ToString();
	            }
	            else
	            {
		            // Elsewhere the first two and last two characters are cut off the raw
		            // response and the JSON string between them is unescaped; a result shorter
		            // than four characters throws and ends as null.
		            var textWithoutPrefix = result.Remove(0, 2);
		            // For a raw reply of ["Hola"], dropping two characters at each end leaves
		            // Hola. That is wrapped in quotes and deserialized back to Hola, with any
		            // escapes resolved.
		            return JsonConvert.DeserializeObject<string>("\"" + textWithoutPrefix.Remove(textWithoutPrefix.Length - 2, 2) + "\"");
	            }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return null;
        }
    }
}
