/*
 * Base class for SQLite-mapped rows, holding an auto-increment id, creation and modification
 * times, and sync, lock, external-reference and soft-delete flags. Save and Delete write the
 * instance through AppSettings.Database and report the outcome in a WSResult instead of throwing.
 * Save picks insert or update from whether id is still 0, and Delete either removes the row or
 * flags it deleted and routes back through Save. Equality and hashing use only id.
 */
namespace BelsaBex.Models;

using System;
using BelsaBex.Helpers;
using BelsaBex.TransferModels;
using SQLite;

public class base_model
{
    public base_model()
    {
        this.id = 0;
    }

    [PrimaryKey, AutoIncrement]
    public int id { get; set; }

    public DateTime created { get; set; }

    public DateTime modified { get; set; }

    public Boolean IsSynced { get; set; }

    public Boolean IsLocked { get; set; }

    public string ExternalReference { get; set; }

    public Boolean IsDeleted { get; set; }

    /// <summary>
    /// These display strings are marked Ignore so they get no table column, and they show time only
    /// to the minute.
    /// </summary>
    [Ignore]
    public string CreatedDate
    {
        get
        {
            return this.created.ToString("dd/MM/yyyy HH:mm");
        }

        set
        {
        }
    }

    [Ignore]
    public string ModifiedDate
    {
        get
        {
            return this.modified.ToString("dd/MM/yyyy HH:mm");
        }
    }

    /// <summary>
    /// GetValueOrDefault turns a null argument into false, so Save(null) marks the row as synced
    /// and leaves modified unchanged on update.
    /// </summary>
    public WSResult Save(bool? sentByApp = true, bool? updateModifiedDate = true)
    {
        var result = new WSResult();
        result.status = WSResultStatus.ERROR;

        try
        {
            if (sentByApp.GetValueOrDefault())
            {
                this.IsSynced = false;
            }
            else
            {
                this.IsSynced = true;
            }

            // The constructor sets id to 0, so a positive id means the row was already stored; the
            // AutoIncrement key is assigned on insert.
            if (id > 0)
            {
                if (updateModifiedDate.GetValueOrDefault())
                {
                    this.modified = DateTime.Now;
                }

                AppSettings.Database.Update(this);
            }
            else
            {
                this.created = DateTime.Now;
                this.modified = DateTime.Now;
                // Only inserts sent by the app are unlocked and given a new GUID
                // ExternalReference; a reference that is already set is kept.
                if (sentByApp.GetValueOrDefault())
                {
                    this.IsLocked = false;
                    if (string.IsNullOrEmpty(ExternalReference))
                    {
                        this.ExternalReference = System.Guid.NewGuid().ToString();
                    }
                }

                AppSettings.Database.Insert(this);
            }

            result.status = WSResultStatus.SUCCESS;
        }
        catch (Exception ex)
        {
            result.data = ex.Message;
        }

        return result;
    }

    /// <summary>
    /// A null hardDelete counts as false and leads to a soft delete.
    /// </summary>
    public WSResult Delete(bool? hardDelete = true)
    {
        var result = new WSResult();
        result.status = WSResultStatus.ERROR;
        try
        {
            if (hardDelete.GetValueOrDefault())
            {
                AppSettings.Database.Delete(this);
            }
            else
            {
                this.IsDeleted = true;
                this.modified = DateTime.Now;
                this.IsSynced = false;
                // The soft delete is persisted as an app change, so IsSynced ends up false and
                // modified gets the current time.
                return this.Save(true, true);
            }

            result.status = WSResultStatus.SUCCESS;
        }
        catch (Exception ex)
        {
            result.data = ex.Message;
        }

        return result;
    }

    public override bool Equals(object obj)
    {
        // Because only id is compared, all unsaved instances with id 0 are equal to one another.
        return obj is base_model && this.id == ((base_model)obj).id;
    }

    public override int GetHashCode()
    {
        return this.id.GetHashCode();
    }
}
