/*
 * Logs app actions and errors: each action goes to the Android debug log, and is also stored as an
 * ActionLog row when AppSettings.DEBUG is set. Errors become actions too, and a report is sent
 * through DataService on a background task. GetLogs reads stored rows back, and
 * DeleteOlderThan10Days prunes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelsaBex.Models;
using BelsaBex.TransferModels;

namespace BelsaBex.Helpers
{
    public class LogManager
    {
        #region Log Actions
        public static List<ActionLog> GetLogs()
        {
            // The whole table is loaded and then sorted in memory, newest first; rows with the
            // same created value put the higher id first.
            return AppSettings.Database.Table<ActionLog>().ToList().OrderByDescending(e => e.created).ThenByDescending(e => e.id).ToList();
        }

        public static void AddAction(string action)
        {
            if (AppSettings.DEBUG)
            {
                ActionLog log = new ActionLog()
                {
                    Action = action
                };

                log.Save(true, true);
            }//DEBUG

            Android.Util.Log.Debug("IxsaNiaDebug", action);
        }

        public static void AddError(Exception ex)
        {
            string error = "";
            // Outside DEBUG, error stays empty, so the report sent below holds only the access key
            // and timestamp. Only two levels of inner exception are walked.
            if (AppSettings.DEBUG)
            {
                AddAction("ERROR: " + ex.Message);
                AddAction("ERROR: " + ex.StackTrace.ToString());

                error += "Error: " + ex.Message + System.Environment.NewLine + ex.StackTrace.ToString();

                if (ex.InnerException != null)
                {
                    AddAction("INNER ERROR: " + ex.InnerException.Message);
                    AddAction("INNER ERROR: " + ex.InnerException.StackTrace.ToString());
                    error += "Inner Error: " + ex.InnerException.Message + System.Environment.NewLine + ex.InnerException.StackTrace.ToString();
                    if (ex.InnerException.InnerException != null)
                    {
                        AddAction("INNER INNER ERROR: " + ex.InnerException.InnerException.Message);
                        AddAction("INNER INNER ERROR: " + ex.InnerException.InnerException.StackTrace.ToString());
                        error += "Inner Inner Error: " + ex.InnerException.InnerException.Message + System.Environment.NewLine + ex.InnerException.InnerException.StackTrace.ToString();
                    }
                }
            }//DEBUG

            // The upload is not awaited, so AddError returns at once and the caller never learns
            // whether LogError succeeded.
            Task.Run(() =>
            {
                DataService.LogError(new LogErrorModel()
                {
                    access_key = AppSettings.GetSetting("access_key"),
                    date_stamp = DateTime.Now,
                    error_details = error
                });
            });
        }//AddError

        public static void DeleteOlderThan10Days()
        {
            AddAction("Deleting logs older than 10 days");
            // The cutoff is relative to local time now. The AddAction call above runs first and is
            // newer than the cutoff, so it is not deleted.
            DateTime tendaysago = DateTime.Now.AddDays(-10);
            List<ActionLog> oldlogs = AppSettings.Database.Table<ActionLog>().Where(e => e.created < tendaysago).ToList();
            foreach(ActionLog p in oldlogs)
            {
                p.Delete(true);
            }
        }
        #endregion
    }
}
