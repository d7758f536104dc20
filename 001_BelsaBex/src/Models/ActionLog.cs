/*
 * Persists an action string as a base_model row with a bracketed creation-time prefix.
 */
namespace BelsaBex.Models;

using SQLite;
using System;

public class ActionLog : base_model
{
    public string Action { get; set; }

    [Ignore]
    public string CreatedDateSeconds
    {
        get
        {
            return $"[{this.created:dd/MM/yyyy HH:mm:ss}]: ";
        }
    }
}
