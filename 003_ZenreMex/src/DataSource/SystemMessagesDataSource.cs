/*
 * Caches system news messages in a set that is loaded once from the LiteDb table and kept in step
 * with the database as new messages are pushed in. The constructor starts that load without
 * awaiting it. Readers poll _isInited and then touch the set under the per-type lock from
 * LockLocker and ReleaseLocker. ProcessSystemMessage stores and caches unseen messages and
 * announces them with SystemNewsMessage, and MarkSystemMessageAsViewed saves the viewed flag and
 * announces that too. When the cache is empty, readers get one localized placeholder message
 * explaining the page instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravetec.Common.Core.Entities;
using Bravetec.Common.Core.Utils.Extensions;
using ZenreMex.Entities.Base;
using ZenreMex.Utils;
using ZenreMex.Web;
using ZenreMex.Messages;
using ZenreMex.DataBase;

namespace ZenreMex.DataSource
{
    /// <summary>
    /// Класс-провайдер данных для объект страницы новостей проекта
    /// </summary>
    public class SystemMessagesDataSource : DataSourceCommon, IDisposable
    {
        /// <summary>
        /// Возвращает true, если есть хотя бы одна непрочитанная новость
        /// </summary>
        public bool HasNewMessages => SystemMessages.Any(x => !x.Viewed);

        #region Инициализация доступных сервисов к DataProvider-у.

        /// <summary>
        /// ProcessSystemMessage adds a message only when no cached one shares its Id.
        /// </summary>
        private HashSet<SystemMessage> SystemMessages { get; } = new HashSet<SystemMessage>();

        public SystemMessagesDataSource(DataProvider api) : base(api)
        {
            // Loading runs without being awaited, so the set may still be empty when the
            // constructor returns.
            InitializeAsync().Forget();
        }
        #endregion

        #region Реализация.

        private async Task InitializeAsync()
        {
            LockLocker(GetType());

            try
            {
                // The table is read only into an empty set; if a pushed message got into the set
                // first, the table is skipped.
                if (SystemMessages.Count == 0)
                {
                    foreach (var systemMessage in await LiteDbEngine.ReadTable<SystemMessage>())
                    {
                        SystemMessages.Add(systemMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.E(this, nameof(InitializeAsync), ex);
            }
            // _isInited is set only after the table has been read or has failed to read, which
            // lets readers poll it before using the set.
            if (!_isInited)
            {
                _isInited = true;
            }
            ReleaseLocker(GetType());
        }

        /// <summary>
        /// Метод, возвращающий все доступные системные новости
        /// </summary>
        public async Task<List<SystemMessage>> GetSystemMessagesAsync()
        {
            // Polls every 10 ms until the first load has ended.
            while (!_isInited)
                await Task.Delay(TimeSpan.FromMilliseconds(10)).ConfigureAwait(false);

            LockLocker(GetType());
            if (SystemMessages.Count > 0)
            {
                ReleaseLocker(GetType());
                // Callers get a new list sorted newest first, so changing it does not touch the
                // cached set.
                return new List<SystemMessage>(SystemMessages.OrderByDescending(x => x.DatePosted));
            }
            ReleaseLocker(GetType());

            // With nothing cached, a single placeholder message is built in the display language.
            // It is never added to the set or the database, so HasNewMessages stays unaffected.
            var title = string.Empty;
            var text = string.Empty;
            // A language with no case here leaves the title and text as empty strings.
            switch (App.DisplayLanguage)
            {
                case Language.Russian:
                    title = "Что это за страница?";
                    text = "Сюда будут приходить новости нашего проекта и результаты рассмотрения твоих жалоб. Напоминаем, если у тебя есть вопросы по приложению - на странице настроек есть ссылки на все наши площадки, где можно их задать! 😉";
                    break;
                case Language.Belarussian:
                    title = "Што гэта за старонка?";
                    text = "Сюды будуць прыходзіць навіны нашага праекту і вынікі разгляду тваіх скаргаў. Нагадваем, калі ў цябе ёсць пытанні па дадатку - на старонцы настроек ёсць спасылкі на ўсе нашы пляцоўкі, дзе можна іх задаць! 😉";
                    break;
                case Language.Belaruskaja:
                    title = "Što heta za staronka?";
                    text = "Siudy buduć prychodzić naviny našaha prajektu i vyniki razhladu tvaich skarhaŭ. Nahadvajem, kali ŭ ciabie jość pytańni pa dadatku - na staroncy nastrojek jość spasyłki na ŭsie našy placoŭki, dzie možna ich zadać! 😉";
                    break;
                case Language.English:
                    title = "What is this page?";
                    text = "News of our project and the results of your complaints will be sent here. We remind you that if you have questions about the application - on the settings page there are links to all our sites where you can ask them! 😉";
                    break;
                case Language.Georgian:
                    title = "რა არის ეს გვერდი?";
                    text = "ჩვენი პროექტის სიახლეები და თქვენი საჩივრების შედეგები აქ გაიგზავნება. შეგახსენებთ, რომ თუ თქვენ გაქვთ შეკითხვები აპლიკაციასთან დაკავშირებით - პარამეტრების გვერდზე არის ბმულები ყველა ჩვენი საიტისკენ, სადაც შეგიძლიათ მათი დასმა! 😉";
                    break;
                case Language.Polish:
                    title = "Co to jest za strona?";
                    text = "Tutaj będą przesyłane wiadomości o naszym projekcie i wyniki twoich reklamacji. Przypominamy, że jeśli masz pytania dotyczące aplikacji - na stronie ustawień znajdują się linki do wszystkich naszych stron, na których możesz ich zadać! 😉";
                    break;
                case Language.Ukrainian:
                    title = "Що це за сторінка?";
                    text = "Сюди приходитимуть новини нашого проекту та результати розгляду твоїх скарг. Нагадуємо, якщо у тебе є запитання щодо додатку - на сторінці налаштувань є посилання на всі наші соціальні мережі, де їх можна задати! 😉";
                    break;
            }

            return new List<SystemMessage>
            {
                new SystemMessage { DatePosted = DateTime.Now, Text =  text, Title = title }
            };
        }

        /// <summary>
        /// The message is looked up under the lock; an unknown id is ignored and nothing is saved or
        /// announced.
        /// </summary>
        public async Task MarkSystemMessageAsViewed(string messageId)
        {
            // There is no wait on _isInited here, so a lookup before the first load ends finds
            // only what is already in the set.
            var systemMessage = GetSystemMessage(messageId);
            if (systemMessage != null)
            {
                systemMessage.Viewed = true;
                // The change is saved before SystemNewsMessage goes out, so the database already
                // holds it when listeners react.
                await App.DbInstance.SaveChangesInTable(systemMessage);
                App.SendMessage(new SystemNewsMessage(), GetType());
            }
        }

        public SystemMessage GetSystemMessage(string systemMessageId)
        {
            LockLocker(GetType());
            // Returns the first cached message with that id, or null.
            var result = SystemMessages.FirstOrDefault(x => x.Id == systemMessageId);
            ReleaseLocker(GetType());
            return result;
        }

        /// <summary>
        /// Метод, обрабатывающий все новые системные новости
        /// </summary>
        public async Task ProcessSystemMessage(SystemMessage systemMessage)
        {
            try 
            {
                // The lock is held across the database awaits, so a second push of the same id
                // waits and then finds the message in the set.
                LockLocker(GetType());
                // True when the message is new; duplicates pushed again are
                // ignored.
                var isNew = SystemMessages.All(x => x.Id != systemMessage.Id);
                if (isNew)
                {
                    // Incoming dates are turned into local time so that they match the local
                    // cutoff used by ClearOldSystemMessages.
                    systemMessage.DatePosted = systemMessage.DatePosted.ToLocalTime();
                    // A message already in the database but missing from the set is cached without
                    // a second save.
                    var dbItem = await App.DbInstance.LookupSystemMessageById(systemMessage.Id);
                    if (dbItem == null)
                        await App.DbInstance.SaveNewInTable(systemMessage);

                    SystemMessages.Add(systemMessage);

                    // Listeners are notified only for messages that are new to the set.
                    App.SendMessage(new SystemNewsMessage(), GetType());
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with the message id and swallowed, so the caller is not
                // told.
                Log.E(this, "ProcessSystemMessage: " + systemMessage.Id, ex);
            }
            finally
            {
                ReleaseLocker(GetType());
                // Each call takes at least 100 ms more after the lock is released, which spaces
                // out calls that are awaited one after another.
                await Task.Delay(100);
            }
        }

        public void ClearData()
        {
            LockLocker(GetType());
            SystemMessages.Clear();
            ReleaseLocker(GetType());
        }

        /// <summary>
        /// Вычищает из БД те новости, которым уже более 1 месяца
        /// </summary>
        internal async Task ClearOldSystemMessages()
        {
            // The finally block releases the lock even when the read or the removal throws, and
            // the exception then reaches the caller.
            LockLocker(GetType(), nameof(ClearOldSystemMessages), 180, 3000);
            try
            {
                // Messages posted over 30 days ago are removed, except those whose text has the
                // unicorn emoji, which are kept for good. Only the database is purged; the cached
                // set keeps them until it is cleared. Stored dates are local, so is the cutoff.
                var messages = LiteDbEngine.ReadTable<SystemMessage>().Result.ToArray()
                    .Where(item => item.DatePosted < DateTime.Now.AddDays(-30) && !item.Text.Contains("🦄")).ToArray();
                // A message posted 31 days ago without the emoji is removed here, while one posted
                // 29 days ago stays.
                await App.DbInstance.RemoveMany(messages);
            }
            finally
            {
                ReleaseLocker(GetType());
            }
        }
        #endregion

        public void Dispose()
        {
            // Resetting the flag makes later readers wait; only InitializeAsync, started from the
            // constructor, sets it again.
            _isInited = false;
        }
    }
}
