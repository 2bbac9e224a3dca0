/*
 * A process-wide singleton over the login SQLite database. Each login setting is stored as an
 * AppSetting row, keyed by an AppSettingId name, with a string value. The AppSettings repository
 * is assigned in Initialize, so it stays null until that override has run. Booleans are stored as
 * "True" or "False" and read back with bool.TryParse.
 */
using System;
using Bradelin.Mobile.Core.Storage;
using Bradelin.Mobile.Core.Storage.Models;
using SQLite;

namespace Bradelin.Mobile.Modules.Login.Storage
{
    /// <summary>
    /// The login module's settings: last credentials, remember me, anonymous use.
    /// </summary>
    public class Login1Database : AppDatabase
    {
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// volatile and the lock together give double-checked locking. The second null check,
        /// inside the lock, stops two threads from each building an instance.
        /// </summary>
        private static volatile Login1Database _instance;

        public static Login1Database Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        _instance ??= new Login1Database();
                    }
                }

                return _instance;
            }
        }

        public GenericRepository<AppSetting> AppSettings { get; private set; }

        private Login1Database()
        {
        }

        protected override string GetDatabaseName()
        {
            return "Login1Database";
        }

        protected override void Initialize(SQLiteConnection database)
        {
            database.CreateTable<AppSetting>();
            AppSettings = new GenericRepository<AppSetting>(database);
        }

        public bool TryGetLastLoginCredentials(out string username, out string password)
        {
            username = AppSettings.GetByPk(AppSettingId.LastLoginUsername.ToString())?.Value;
            password = AppSettings.GetByPk(AppSettingId.LastLoginPassword.ToString())?.Value;
            // True only when both the username row and the password row exist. An empty string
            // still counts as present.
            return username != null && password != null;
        }

        public void UpdateLastLoginCredentials(string username, string password)
        {
            Set(AppSettingId.LastLoginUsername, username);
            Set(AppSettingId.LastLoginPassword, password);
        }

        public void UpdateRememberMe(bool rememberMe)
        {
            // bool.ToString stores "True" or "False", which IsTrue parses back.
            Set(AppSettingId.RememberMe, rememberMe.ToString());
        }

        public bool IsRemember()
        {
            return IsTrue(AppSettingId.RememberMe);
        }

        public void SetLoginFinished(bool loginFinished)
        {
            Set(AppSettingId.LoginFinished, loginFinished.ToString());
        }

        public bool LoginFinished()
        {
            return IsTrue(AppSettingId.LoginFinished);
        }

        public bool IsAnonymous()
        {
            return IsTrue(AppSettingId.IsAnonymous);
        }

        /// <summary>
        /// Forgets the anonymous user, so the next anonymous use registers the device again.
        /// </summary>
        public void DeleteAnonymous()
        {
            // Missing rows are skipped, so calling this when nothing anonymous is stored does
            // nothing.
            foreach (var id in new[] { AppSettingId.IsAnonymous, AppSettingId.AnonymousUserId })
            {
                var setting = AppSettings.GetByPk(id.ToString());
                if (setting != null)
                    AppSettings.Delete(setting);
            }
        }

        private void Set(AppSettingId id, string value)
        {
            AppSettings.Save(new AppSetting { Id = id.ToString(), Value = value });
        }

        private bool IsTrue(AppSettingId id)
        {
            // A missing row, or text that does not parse, reads as false.
            return bool.TryParse(AppSettings.GetByPk(id.ToString())?.Value, out var value) && value;
        }
    }
}
