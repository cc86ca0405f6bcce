/*
 * Keeps site and calculation settings as name/value rows in the Settings table, behind a
 * process-wide cache. Get reads each name once, preferring the database row and falling back to
 * the Defaults configuration, and keeps the result. Set writes the row, refreshes the cache and
 * raises ChangeSiteSetting. The typed properties convert the stored strings to int, Guid or string
 * arrays.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using GlobalLibrary;
using Microsoft.Extensions.Configuration;
using SYVIRO.Models;

namespace SYVIRO
{
    /// <summary>
    /// Настройки сайта; хранятся в таблице Settings, до первого сохранения берутся из раздела SiteSettings настроек программы
    /// </summary>
    public static class SiteSettings
    {
        /// <summary>
        /// Cache keyed by setting name. A null result (no row and no default) is kept too, so that
        /// name stays null in this process until Set is called for it.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

        public static event EventHandler ChangeSiteSetting;

        /// <summary>
        /// Must be assigned before the first read of any name without a database row; otherwise
        /// that name is cached as null.
        /// </summary>
        public static IConfiguration Defaults { get; set; }

        public static string Name
        {
            get => Get(nameof(Name));
            set => Set(nameof(Name), value);
        }

        public static string Version
        {
            get => Get(nameof(Version));
            set => Set(nameof(Version), value);
        }

        /// <summary>Срок хранения журнала ошибок, дней</summary>
        public static int PeriodErrorClear
        {
            get => Get(nameof(PeriodErrorClear)).ToInt(90);
            set => Set(nameof(PeriodErrorClear), value.ToString());
        }

        /// <summary>Срок хранения журнала расчётов, дней</summary>
        public static int PeriodCalcClear
        {
            get => Get(nameof(PeriodCalcClear)).ToInt(90);
            set => Set(nameof(PeriodCalcClear), value.ToString());
        }

        /// <summary>Срок хранения журнала импорта, дней</summary>
        public static int PeriodImportClear
        {
            get => Get(nameof(PeriodImportClear)).ToInt(90);
            set => Set(nameof(PeriodImportClear), value.ToString());
        }

        /// <summary>Адреса получателей писем сайта</summary>
        public static string[] Emails
        {
            // Stored as one string and split on semicolons, commas and spaces with empty parts
            // removed, so "one;two three" gives three entries; the setter joins them back with
            // ";".
            get => (Get(nameof(Emails)) ?? "").Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            set => Set(nameof(Emails), string.Join(";", value ?? new string[0]));
        }

        internal static string Get(string name)
        {
            // GetOrAdd queries the database only when the name isn't cached yet; under concurrent
            // first reads the factory may run more than once, and one of the results is kept.
            return _values.GetOrAdd(name, key =>
            {
                using (var db = new MVLContext())
                {
                    return db.Settings.Where(x => x.Name == key).Select(x => x.Value).FirstOrDefault() ?? Defaults?[key];
                }
            });
        }

        /// <summary>
        /// The row is saved before the cache is updated, so if SaveChanges throws, the cached value
        /// and the event listeners are left untouched.
        /// </summary>
        internal static void Set(string name, string value)
        {
            using (var db = new MVLContext())
            {
                var setting = db.Settings.FirstOrDefault(x => x.Name == name);
                if (setting == null)
                {
                    db.Settings.Add(new Setting { Name = name, Value = value });
                }
                else
                {
                    setting.Value = value;
                }
                db.SaveChanges();
            }
            _values[name] = value;
            ChangeSiteSetting?.Invoke(null, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Настройки расчёта; хранятся в таблице Settings
    /// </summary>
    public static class CalculateSetting
    {
        /// <summary>Версия ПУЭ (нормативный документ) по умолчанию</summary>
        public static Guid PueVersionDefault
        {
            get => SiteSettings.Get(nameof(PueVersionDefault)).ToGuid();
            set => SiteSettings.Set(nameof(PueVersionDefault), value.ToString());
        }
    }

    /// <summary>
    /// Компоненты сайта, доступные вне контроллеров
    /// </summary>
    public static class SiteComponents
    {
        /// <summary>Контекст базы данных текущего запроса</summary>
        public static MVLContext DB { get; set; }
    }
}
