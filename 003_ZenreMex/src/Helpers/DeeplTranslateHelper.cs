/*
 * Translates one text through DeepL's translate call. The two Language values are mapped to
 * DeepL's upper-case codes. The text and codes are sent as named parameters in a POST to Url, and
 * the first translation's text is read from the JSON reply. A failed request or parse is written
 * to the console and gives null, and so does a reply with no translations key. Url is static and
 * shared, so changing it redirects every later call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ZenreMex.Helpers
{
    public static class DeeplTranslateHelper
    {
		/// <summary>
		/// DeepL's translate call; the launcher and the tests point it at the server replacement.
		/// </summary>
		public static string Url { get; set; } = "https://api-free.deepl.com/v2/translate";
		/// <summary>
		/// Passed as the third argument to MakePostRequestAsync on every call.
		/// </summary>
		private const string AuthorizationHeader = "DeepL-Auth-Key <DEEPL_API_KEY>";


        public static async Task<string> TranslateText(Bravetec.Common.Core.Entities.Language sourceLanguage, Bravetec.Common.Core.Entities.Language targetLanguage, string text)
        {
			string source = string.Empty;
			string target = string.Empty;

            // Only Polish, Russian, English and Ukrainian are mapped. Any other language leaves
            // source as the empty string, and it is sent that way.
            switch (sourceLanguage)
            {
                case Bravetec.Common.Core.Entities.Language.Polish:
                    source = "PL"; break;
                case Bravetec.Common.Core.Entities.Language.Russian:
                    source = "RU"; break;
                case Bravetec.Common.Core.Entities.Language.English:
                    source = "EN"; break;
                case Bravetec.Common.Core.Entities.Language.Ukrainian:
                    source = "UK"; break;
            }

			// The target uses the same four mappings, and an unmapped target likewise stays empty.
			switch (targetLanguage)
			{
				case Bravetec.Common.Core.Entities.Language.Polish:
					target = "PL"; break;
				case Bravetec.Common.Core.Entities.Language.Russian:
					target = "RU"; break;
				case Bravetec.Common.Core.Entities.Language.English:
					target = "EN"; break;
				case Bravetec.Common.Core.Entities.Language.Ukrainian:
					target = "UK"; break;
			}
            
			var parameters = CreateParameters(text, source, target);
            try
            {
                var result =
                        await
                            Web.WebRequestsProcessor.MakePostRequestAsync(
                                                                          Url,
												                          parameters,
												                          AuthorizationHeader
                                );

                // For a reply such as {"translations":[{"text":"Hola"}]} the loop returns Hola. An
                // empty translations array throws inside the try and ends as null.
                var json = JObject.Parse(result);
                foreach (KeyValuePair<string, JToken> pair in json)
                    if (pair.Key == "translations")
                        return pair.Value[0]["text"].ToString();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return null;
        }

        /// <summary>
        /// Builds a new dictionary on each call with three entries: text, source_lang and
        /// target_lang.
        /// </summary>
        private static Dictionary<string, string> CreateParameters(string text, string source, string target)
        {
            return new Dictionary<string, string>
            {
                {"text", text},
                {"source_lang", source},
                {"target_lang", target}
            };
        }
    }
}
