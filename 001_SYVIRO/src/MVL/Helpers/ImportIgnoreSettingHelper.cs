/*
 * Records and checks import-ignore rules in the database context. AddSetting treats type, value
 * and parent together as the rule's identity. IsExist matches on type and value only, so a rule
 * stored under any parent counts.
 */
using System.Linq;
using SYVIRO.Models;

namespace MVL.Helpers
{
    /// <summary>
    /// Настройки игнорирования при импорте: объекты, удалённые с признаком «игнорировать», больше не загружаются
    /// </summary>
    public static class ImportIgnoreSettingHelper
    {
        public static void AddSetting(ImportIgnoreSetting setting, MVLContext db)
        {
            if (!db.ImportIgnoreSettings.Any(x => x.TypeIgnore == setting.TypeIgnore && x.Value == setting.Value && x.ParentID == setting.ParentID))
            {
                // Add only stages the entity, so the rule is written only when the caller saves
                // the context.
                db.ImportIgnoreSettings.Add(setting);
            }
        }

        public static bool IsExist(ETypeIgnore type, string value, MVLContext db)
        {
            return db.ImportIgnoreSettings.Any(x => x.TypeIgnore == type && x.Value == value);
        }
    }
}
