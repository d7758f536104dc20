using System.Collections.Concurrent;
using BelsaBex.Models;
using IxsaNia.Helpers;
using IxsaNia.Models;
using SQLite;

namespace BelsaBex.Helpers
{
    /// <summary>
    /// Owns the app's SQLite database (AppData/SQL/database.sql) and the key/value settings kept in
    /// it. LoadSettings opens the file and reads the settings; CheckDatabaseUpgrades creates the
    /// tables and seeds the data the app reads but never writes (schedule items, Max Zs figures and
    /// the emergency lighting checklists).
    /// </summary>
    public static class AppSettings
    {
        static readonly ConcurrentDictionary<string, string> settings = new ConcurrentDictionary<string, string>();
        static readonly object settingsLock = new object();

        public static SQLiteConnection Database { get; private set; }

        /// <summary>
        /// When set, LogManager also writes its actions to the ActionLog table.
        /// </summary>
#if DEBUG
        public static bool DEBUG { get; set; } = true;
#else
        public static bool DEBUG { get; set; } = false;
#endif

        public static DateTime LastSync { get; set; } = DateTime.MinValue;
        public static DateTime LastFailedSync { get; set; } = DateTime.MinValue;
        public static DateTime LastCheckin { get; set; } = DateTime.MinValue;

        /// <summary>
        /// The scroll position shared by a board's circuit rows.
        /// </summary>
        public static double Left { get; set; }

        /// <summary>
        /// The most certificates sent in one upload batch.
        /// </summary>
        public static int MaxCertSendLimit { get; set; } = 10;

        /// <summary>
        /// The tables of the app's data, in the order they are created. The seeded tables follow.
        /// </summary>
        static readonly Type[] DataTables =
        {
            typeof(certificate), typeof(certificate_details), typeof(supply), typeof(minor_works), typeof(board), typeof(circuit),
            typeof(observation), typeof(schedule_result), typeof(AssociatedImage), typeof(document), typeof(client), typeof(installation),
            typeof(contractor), typeof(engineer), typeof(ContractorLogosToDelete), typeof(DeletedCertificate), typeof(OtherAppUsers),
            typeof(UserProfile), typeof(EmergencyLightingDeviation), typeof(EmergencyLightingScheduleResult), typeof(ActionLog)
        };

        static readonly Type[] SeededTables = { typeof(schedule_item), typeof(max_zs_data), typeof(EmergencyLightingScheduleItem) };

        /// <summary>
        /// Opens (or creates) the database at dbPath, closing any connection already open, and
        /// reads the stored settings into memory.
        /// </summary>
        public static void LoadSettings(string dbPath)
        {
            lock (settingsLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
                Database?.Close();
                Database = new SQLiteConnection(dbPath);
                Database.CreateTable<app_setting>();

                settings.Clear();
                foreach (var setting in Database.Table<app_setting>().ToList())
                {
                    settings[setting.key] = setting.value ?? "";
                }
            }
        }

        /// <summary>
        /// Creates any table that is missing (and any column added to a model since), then seeds
        /// the schedule items, Max Zs figures and emergency lighting checklists where their tables
        /// are still empty.
        /// </summary>
        public static void CheckDatabaseUpgrades()
        {
            Database.CreateTable<app_setting>();
            foreach (var table in DataTables.Concat(SeededTables))
            {
                Database.CreateTable(table);
            }

            Database.RunInTransaction(() =>
            {
                foreach (var type in ScheduleItemSeed.Types)
                {
                    if (Database.Table<schedule_item>().Where(e => e.type == type).Count() == 0)
                    {
                        Database.InsertAll(ScheduleItemSeed.Rows(type));
                    }
                }

                if (Database.Table<max_zs_data>().Count() == 0)
                {
                    Database.InsertAll(MaxZsSeed.Rows());
                }

                // The emergency lighting results refer to checklist rows by id, so the four lists
                // are seeded together, in this order, into an empty table.
                if (Database.Table<EmergencyLightingScheduleItem>().Count() == 0)
                {
                    SeedDatabase.SeedEmergencyLightingCompletionOfSmallInstallationSchedules();
                    SeedDatabase.SeedEmergencyLightingExistingSiteComplianceSchedules();
                    SeedDatabase.SeedEmergencyLightingPeriodicInspectionSchedules();
                    SeedDatabase.SeedEmergencyLightingCompletionOfLargeInstallationSchedules();
                }
            });
        }

        /// <summary>
        /// Empties every table of the app's data, the settings included. The seeded tables stay, so
        /// the database is ready for use again once LoadSettings has re-read the (now empty)
        /// settings.
        /// </summary>
        public static void ClearDatabase()
        {
            lock (settingsLock)
            {
                Database.RunInTransaction(() =>
                {
                    foreach (var table in DataTables)
                    {
                        Database.DeleteAll(Database.GetMapping(table));
                    }
                    Database.DeleteAll<app_setting>();
                });
                settings.Clear();
            }
        }

        /// <summary>
        /// Forgets the signed-in user's settings. Only the device id and the portal chosen on the
        /// login page (portal_url), which belong to the device rather than the user, are kept.
        /// </summary>
        public static void ClearSettings()
        {
            lock (settingsLock)
            {
                Database.Execute("DELETE FROM app_setting WHERE key <> ? AND key <> ?", "device_id", "portal_url");
                foreach (var key in settings.Keys.Where(e => e != "device_id" && e != "portal_url").ToList())
                {
                    settings.TryRemove(key, out _);
                }
            }
        }

        /// <summary>
        /// The stored value, or "" when the key has never been set.
        /// </summary>
        public static string GetSetting(string key)
        {
            return settings.TryGetValue(key, out string value) ? value ?? "" : "";
        }

        /// <summary>
        /// Stores a value. A setting changed by the user is marked for sync (markForSync true, the
        /// default); values the app keeps for itself, such as the device id and sync dates, pass
        /// false.
        /// </summary>
        public static void SetSetting(string key, string value, bool markForSync = true)
        {
            lock (settingsLock)
            {
                var setting = Database.Table<app_setting>().Where(e => e.key == key).FirstOrDefault() ?? new app_setting { key = key };
                setting.value = value ?? "";
                setting.Save(markForSync, true);
                settings[key] = setting.value;
            }
        }

        /// <summary>
        /// The prompt sound played before a confirmation. The app ships no sound, so nothing is
        /// played.
        /// </summary>
        public static void PlayPrompt()
        {
        }
    }

    /// <summary>
    /// One stored setting. IsSynced is false for a setting the user changed since the last sync.
    /// </summary>
    public class app_setting : base_model
    {
        [Unique]
        public string key { get; set; }
        public string value { get; set; }
    }
}
